// Does the part of the simulation engine, which is not rebuilt here: fills the collection, then
// calls the entry points as the engine would.
using System;
using System.Globalization;
using DHI.Mike1D.Generic;
using DHI.Mike1D.StructureModule;

internal static class Program
{
	/// <summary>
	/// Takes the upstream and downstream water levels as its two arguments.
	/// </summary>
	private static unsafe void Main(string[] args)
	{
		double upstreamH = double.Parse(args[0], CultureInfo.InvariantCulture);
		double downstreamH = double.Parse(args[1], CultureInfo.InvariantCulture);
		StructureContainer.CreateInstance();
		StructureContainer.Diagnostics = new Diagnostics();
		TwoDLocation location = new TwoDLocation { Points = { (0, 0), (3, 1), (6, 0) } };
		// With 11.0 upstream and 10.2 downstream, the 4 m weir has head 1.0 and gives 1.705·4 =
		// 6.82, and the 2 m weir has head 0.5 and gives about 1.21. So Q is about 8.03, dQ/dHus
		// about 13.85 and dQ/dHds 0.
		CompositStructure composite = new CompositStructure { Location = location, InvertLevelUpstream = 10.0, InvertLevelDownstream = 10.0,
			Structures = { new Weir { CrestLevel = 10.0, Width = 4.0 }, new Weir { CrestLevel = 10.5, Width = 2.0 } } };
		// The weirs go into the flat list as well as into the composite, so the counts below are
		// two structures and one composite.
		StructureContainer.GetInstance().Structures.AddRange(composite.Structures);
		StructureContainer.GetInstance().CompositStructures.Add(composite);

		// Composites and their structures are numbered from 1; count and q are reused as outputs
		// by each call.
		int rc, count, no = 1;
		double q, dqdhus, dqdhds;
		Module1.C_GETNUMBEROFSTRUCTURES(&count, &rc);
		Console.WriteLine($"structures: {count} (rc {rc})");
		Module1.C_GETNUMBEROFCOMPOSITSTRUCTURES(&count, &rc);
		Console.WriteLine($"composites: {count} (rc {rc})");
		Module1.C_GETNUMBEROFERRORS(&count, &rc);
		Console.WriteLine($"errors: {count} (rc {rc})");
		Module1.C_GETNUMBEROFWARNINGS(&count, &rc);
		Console.WriteLine($"warnings: {count} (rc {rc})");
		Module1.C_GETNUMBEROFHINTS(&count, &rc);
		// hints: {count} (rc {rc})
		Console.WriteLine($"hints: {count} (rc {rc})");
		Module1.C_GETCOMPOSITESTRUCTUREPOINTCOUNT(&no, &count, &rc);
		Console.WriteLine($"composite 1 points: {count} (rc {rc})");
		Module1.C_GETLOWESTOPENINGUPSTREAMFORCOMPOSITSTRUCTURENO(&no, &q, &rc);
		Console.WriteLine($"lowest opening upstream: {q} (rc {rc})");
		Module1.C_GETLOWESTOPENINGDOWNSTREAMFORCOMPOSITSTRUCTURENO(&no, &q, &rc);
		Console.WriteLine($"lowest opening downstream: {q} (rc {rc})");
		Module1.C_EVALUATECOMPOSITSTRUCTURENO(&no, &upstreamH, &downstreamH, &q, &dqdhus, &dqdhds, &rc);
		Console.WriteLine($"composite 1: Q {q:F4}, dQ/dHus {dqdhus:F4}, dQ/dHds {dqdhds:F4} (rc {rc})");
		Module1.C_GETNUMBEROFSTRUCTURESFORCOMPOSITSTRUCTURENO(&no, &count, &rc);
		Console.WriteLine($"structures in composite 1: {count} (rc {rc})");
		for (int structureNo = 1; structureNo <= count; structureNo++)
		{
			// Reads the values each weir kept from the evaluation above, so that evaluation has to
			// come first.
			Module1.C_GETFLOWFORSTRUCTURENOINCOMPOSITSTRUCTURENO(&structureNo, &no, &q, &dqdhus, &dqdhds, &rc);
			Console.WriteLine($"structure {structureNo}: Q {q:F4}, dQ/dHus {dqdhus:F4}, dQ/dHds {dqdhds:F4} (rc {rc})");
		}
		Module1.C_RELEASEOBJECT2(&rc);
		Console.WriteLine($"released (rc {rc})");
		// Only the status is printed, since after release every entry point is expected to report
		// the no-instance status.
		Module1.C_GETNUMBEROFSTRUCTURES(&count, &rc);
		Console.WriteLine($"structures after release: rc {rc}");
	}
}
