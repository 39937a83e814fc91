// Stand-in for the structure library's StructureModule namespace: only what src/ calls and what a caller needs to fill it.
using System;
using System.Collections.Generic;
using System.Linq;
using DHI.Mike1D.Generic;

namespace DHI.Mike1D.StructureModule
{
	public interface IStructure
	{
		double Discharge { get; }
		double dDischargedUpStreamWaterLevel { get; }
		double dDischargedDownStreamWaterLevel { get; }
		void SetWaterLevels(double upstream, double downstream);
	}

	public interface ICompositStructure : IStructure
	{
		ILocation Location { get; }
		double InvertLevelUpstream { get; }
		double InvertLevelDownstream { get; }
		IList<IStructure> Structures { get; }
	}

	/// <summary>
	/// Filled by its caller.
	/// </summary>
	public class StructureCollection
	{
		public List<IStructure> Structures = new List<IStructure>();
		public List<ICompositStructure> CompositStructures = new List<ICompositStructure>();
	}

	/// <summary>
	/// Hands both levels to each of its structures; its discharge and derivatives are their sums.
	/// </summary>
	public class CompositStructure : ICompositStructure
	{
		public ILocation Location { get; set; }
		public double InvertLevelUpstream { get; set; }
		public double InvertLevelDownstream { get; set; }
		public IList<IStructure> Structures { get; } = new List<IStructure>();

		public double Discharge => Structures.Sum(s => s.Discharge);
		public double dDischargedUpStreamWaterLevel => Structures.Sum(s => s.dDischargedUpStreamWaterLevel);
		public double dDischargedDownStreamWaterLevel => Structures.Sum(s => s.dDischargedDownStreamWaterLevel);

		public void SetWaterLevels(double upstream, double downstream)
		{
			foreach (IStructure structure in Structures)
			{
				structure.SetWaterLevels(upstream, downstream);
			}
		}
	}

	/// <summary>
	/// A weir in free overflow: Q = C·B·h^1.5, h the head of the higher level over the crest,
	/// positive from upstream to downstream.
	/// </summary>
	public class Weir : IStructure
	{
		public const double C = 1.705;

		public double CrestLevel { get; set; }
		public double Width { get; set; }

		public double Discharge { get; private set; }
		public double dDischargedUpStreamWaterLevel { get; private set; }
		public double dDischargedDownStreamWaterLevel { get; private set; }

		public void SetWaterLevels(double upstream, double downstream)
		{
			double h = Math.Max(Math.Max(upstream, downstream) - CrestLevel, 0);
			double sign = upstream >= downstream ? 1 : -1;
			double derivative = 1.5 * C * Width * Math.Sqrt(h);
			Discharge = sign * C * Width * Math.Pow(h, 1.5);
			dDischargedUpStreamWaterLevel = sign > 0 ? derivative : 0;
			dDischargedDownStreamWaterLevel = sign > 0 ? 0 : -derivative;
		}
	}
}
