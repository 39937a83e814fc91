// Stand-in for the structure library's Generic namespace: only what src/ calls and what a caller needs to fill it.
using System.Collections.Generic;

namespace DHI.Mike1D.Generic
{
	public interface IDiagnosticItem
	{
		string Message { get; }
	}

	/// <summary>
	/// A list of items; the indexer throws when out of range.
	/// </summary>
	public interface IDiagnosticItems : IList<IDiagnosticItem>
	{
	}

	public interface IDiagnostics
	{
		int ErrorCountRecursive { get; }
		IDiagnosticItems ErrorsRecursive { get; }
		IDiagnosticItems WarningsRecursive { get; }
		IDiagnosticItems HintsRecursive { get; }
		void ClearIssuesRecursive();
	}

	public interface ILocation
	{
	}

	public interface ITwoDLocation : ILocation
	{
		IList<(double X, double Y)> Points { get; }
	}

	public class DiagnosticItem : IDiagnosticItem
	{
		public DiagnosticItem(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}

	public class DiagnosticItems : List<IDiagnosticItem>, IDiagnosticItems
	{
	}

	/// <summary>
	/// Holds its own errors, warnings and hints and its child diagnostics. Each *Recursive member
	/// gathers its own items, then its children's, in order.
	/// </summary>
	public class Diagnostics : IDiagnostics
	{
		public DiagnosticItems Errors = new DiagnosticItems();
		public DiagnosticItems Warnings = new DiagnosticItems();
		public DiagnosticItems Hints = new DiagnosticItems();
		public List<Diagnostics> Children = new List<Diagnostics>();

		public int ErrorCountRecursive => ErrorsRecursive.Count;
		public IDiagnosticItems ErrorsRecursive => Gather(d => d.Errors);
		public IDiagnosticItems WarningsRecursive => Gather(d => d.Warnings);
		public IDiagnosticItems HintsRecursive => Gather(d => d.Hints);

		public void ClearIssuesRecursive()
		{
			Errors.Clear();
			Warnings.Clear();
			Hints.Clear();
			Children.ForEach(child => child.ClearIssuesRecursive());
		}

		private DiagnosticItems Gather(System.Func<Diagnostics, DiagnosticItems> items)
		{
			DiagnosticItems all = new DiagnosticItems();
			all.AddRange(items(this));
			Children.ForEach(child => all.AddRange(child.Gather(items)));
			return all;
		}
	}

	public class TwoDLocation : ITwoDLocation
	{
		public IList<(double X, double Y)> Points { get; } = new List<(double X, double Y)>();
	}
}
