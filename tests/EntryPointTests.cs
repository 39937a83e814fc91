/*
 * Checks Module1's entry points through function pointers against a container that the constructor
 * rebuilds before every test. The helpers fill the outputs with -1 and the status with 7, so any
 * value an entry point does not write comes back unchanged in the asserted tuple. The tests share
 * the static container and its diagnostics, so they run one at a time. They cover creation and
 * release, the diagnostic counts, messages and clearing, the structure counts, geometry,
 * evaluation and per-structure flow, the no-instance status and status 1 on bad numbers.
 */
using System;
using DHI.Mike1D.Generic;
using DHI.Mike1D.StructureModule;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Calls Module1's entry points as the engine does, on a collection of two composites: weirs 1 and
/// 2 in the first, at a two-dimensional location, weir 3 in the second, at another location.
/// </summary>
public unsafe class EntryPointTests
{
	/// <summary>
	/// The status every entry point is expected to report when no instance exists; it is only
	/// compared against.
	/// </summary>
	private const int NoInstance = -2147024890;

	/// <summary>
	/// A location with no points, given to the second composite so that its point count fails.
	/// </summary>
	private class OtherLocation : ILocation
	{
	}

	public EntryPointTests()
	{
		StructureContainer.CreateInstance();
		// One child under the own diagnostics gives two items of each kind, own before child, so
		// number 1 reads "own …" and number 2 reads "child …".
		StructureContainer.Diagnostics = NewDiagnostics("own", NewDiagnostics("child"));
		TwoDLocation location = new TwoDLocation { Points = { (0, 0), (3, 1), (6, 0) } };
		// The invert levels 10.0 and 9.8 differ, so the upstream and downstream lowest-opening
		// reads can be told apart.
		CompositStructure first = new CompositStructure { Location = location, InvertLevelUpstream = 10.0, InvertLevelDownstream = 9.8,
			Structures = { new Weir { CrestLevel = 10.0, Width = 4.0 }, new Weir { CrestLevel = 10.5, Width = 2.0 } } };
		CompositStructure second = new CompositStructure { Location = new OtherLocation(), Structures = { new Weir { CrestLevel = 9.0, Width = 1.0 } } };
		StructureCollection collection = StructureContainer.GetInstance();
		collection.CompositStructures.AddRange(new[] { first, second });
		collection.Structures.AddRange(first.Structures);
		collection.Structures.AddRange(second.Structures);
	}

	private static Diagnostics NewDiagnostics(string prefix, params Diagnostics[] children)
	{
		Diagnostics diagnostics = new Diagnostics();
		diagnostics.Children.AddRange(children);
		diagnostics.Errors.Add(new DiagnosticItem(prefix + " error"));
		diagnostics.Warnings.Add(new DiagnosticItem(prefix + " warning"));
		diagnostics.Hints.Add(new DiagnosticItem(prefix + " hint"));
		return diagnostics;
	}

	private static (int rc, int) Count(delegate*<int*, int*, void> entry)
	{
		// A returned 7 means the entry point left the status unwritten, which is what the
		// clear-warnings and clear-hints tests expect.
		int count = -1, rc = 7;
		entry(&count, &rc);
		return (rc, count);
	}

	private static (int rc, int) CountFor(delegate*<int*, int*, int*, void> entry, int no)
	{
		int count = -1, rc = 7;
		entry(&no, &count, &rc);
		return (rc, count);
	}

	private static (int rc, double) LevelFor(delegate*<int*, double*, int*, void> entry, int no)
	{
		double level = -1;
		int rc = 7;
		entry(&no, &level, &rc);
		return (rc, level);
	}

	/// <summary>
	/// Reads message number no into a buffer of 10 bytes.
	/// </summary>
	private static (int rc, string) Message(delegate*<int*, sbyte*, int*, int, void> entry, int no)
	{
		// Ten bytes: "own error" has nine characters and comes back padded to "own error ", while
		// "child error" is cut to "child erro".
		sbyte* buffer = stackalloc sbyte[10];
		int rc = 7;
		entry(&no, buffer, &rc, 10);
		return (rc, new string(buffer, 0, 10));
	}

	private static int Clear(delegate*<int*, void> entry)
	{
		int rc = 7;
		entry(&rc);
		return rc;
	}

	/// <summary>
	/// Evaluates composite 1 with 11.0 upstream and 10.2 downstream.
	/// </summary>
	private static (int rc, double, double, double) Evaluate()
	{
		// Upstream 11.0 lies above both crests, 10.0 and 10.5, which gives heads of 1.0 and 0.5;
		// downstream is lower, so the flow runs from upstream to downstream.
		double upstream = 11.0, downstream = 10.2;
		double q, dqdhus, dqdhds;
		int no = 1, rc = 7;
		Module1.C_EVALUATECOMPOSITSTRUCTURENO(&no, &upstream, &downstream, &q, &dqdhus, &dqdhds, &rc);
		// Rounding to nine decimals keeps the equality checks from failing on the last bits of the
		// sums.
		return (rc, Math.Round(q, 9), Math.Round(dqdhus, 9), Math.Round(dqdhds, 9));
	}

	private static (int rc, double, double, double) Flow(int structureNo, int compositeNo)
	{
		double q, dqdhus, dqdhds;
		int rc = 7;
		Module1.C_GETFLOWFORSTRUCTURENOINCOMPOSITSTRUCTURENO(&structureNo, &compositeNo, &q, &dqdhus, &dqdhds, &rc);
		return (rc, Math.Round(q, 9), Math.Round(dqdhus, 9), Math.Round(dqdhds, 9));
	}

	/// <summary>
	/// The statuses of the entry points that read the diagnostics.
	/// </summary>
	private static int[] DiagnosticStatuses()
	{
		// Seven statuses; clear-warnings and clear-hints are left out because they return 7 even
		// when an instance exists.
		return new[] { Count(&Module1.C_GETNUMBEROFERRORS).rc, Message(&Module1.C_GETERRORNO, 1).rc, Clear(&Module1.C_CLEARERRORS),
			Count(&Module1.C_GETNUMBEROFWARNINGS).rc, Message(&Module1.C_GETWARNINGNO, 1).rc, Count(&Module1.C_GETNUMBEROFHINTS).rc, Message(&Module1.C_GETHINTNO, 1).rc };
	}

	private static void AssertNoInstance()
	{
		int[] others = { Clear(&Module1.C_CLEARWARNINGS), Clear(&Module1.C_CLEARHINTS), Evaluate().rc, Flow(1, 1).rc,
			Count(&Module1.C_GETNUMBEROFSTRUCTURES).rc, Count(&Module1.C_GETNUMBEROFCOMPOSITSTRUCTURES).rc,
			CountFor(&Module1.C_GETNUMBEROFSTRUCTURESFORCOMPOSITSTRUCTURENO, 1).rc, CountFor(&Module1.C_GETCOMPOSITESTRUCTUREPOINTCOUNT, 1).rc,
			LevelFor(&Module1.C_GETLOWESTOPENINGUPSTREAMFORCOMPOSITSTRUCTURENO, 1).rc, LevelFor(&Module1.C_GETLOWESTOPENINGDOWNSTREAMFORCOMPOSITSTRUCTURENO, 1).rc };
		Assert.All(DiagnosticStatuses(), rc => Assert.Equal(NoInstance, rc));
		Assert.All(others, rc => Assert.Equal(NoInstance, rc));
	}

	[Fact]
	public void InstanceIsCreatedAndReleased()
	{
		// Release returns 0 while an instance exists and leaves none behind.
		Assert.Equal(0, StructureContainer.Release());
		Assert.Null(StructureContainer.GetInstance());
		Assert.Equal(0, StructureContainer.CreateInstance());
		Assert.Empty(StructureContainer.GetInstance().CompositStructures);
		StructureContainer.Diagnostics = new Diagnostics();
		// Releasing through the entry point also drops the diagnostics.
		Assert.Equal(0, Clear(&Module1.C_RELEASEOBJECT2));
		Assert.Null(StructureContainer.GetInstance());
		Assert.Null(StructureContainer.Diagnostics);
	}

	[Fact]
	public void ErrorsAreCountedReadInOrderAndCleared()
	{
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFERRORS));
		Assert.Equal((0, "own error "), Message(&Module1.C_GETERRORNO, 1));
		Assert.Equal((0, "child erro"), Message(&Module1.C_GETERRORNO, 2));
		// Clearing errors empties the whole diagnostics tree, hints included, as the hint count of
		// 0 shows.
		Assert.Equal(0, Clear(&Module1.C_CLEARERRORS));
		Assert.Equal((0, 0), Count(&Module1.C_GETNUMBEROFERRORS));
		Assert.Equal((0, 0), Count(&Module1.C_GETNUMBEROFHINTS));
	}

	[Fact]
	public void WarningsAreCountedAndReadButNotCleared()
	{
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFWARNINGS));
		Assert.Equal((0, "own warnin"), Message(&Module1.C_GETWARNINGNO, 1));
		Assert.Equal((0, "child warn"), Message(&Module1.C_GETWARNINGNO, 2));
		// The sentinel 7 comes back: this entry point leaves the status unwritten, and the
		// warnings stay.
		Assert.Equal(7, Clear(&Module1.C_CLEARWARNINGS));
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFWARNINGS));
	}

	[Fact]
	public void HintsAreCountedAndReadButNotCleared()
	{
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFHINTS));
		Assert.Equal((0, "own hint  "), Message(&Module1.C_GETHINTNO, 1));
		Assert.Equal((0, "child hint"), Message(&Module1.C_GETHINTNO, 2));
		Assert.Equal(7, Clear(&Module1.C_CLEARHINTS));
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFHINTS));
	}

	[Fact]
	public void StructuresAreCounted()
	{
		Assert.Equal((0, 3), Count(&Module1.C_GETNUMBEROFSTRUCTURES));
		Assert.Equal((0, 2), Count(&Module1.C_GETNUMBEROFCOMPOSITSTRUCTURES));
		Assert.Equal((0, 2), CountFor(&Module1.C_GETNUMBEROFSTRUCTURESFORCOMPOSITSTRUCTURENO, 1));
		Assert.Equal((0, 1), CountFor(&Module1.C_GETNUMBEROFSTRUCTURESFORCOMPOSITSTRUCTURENO, 2));
	}

	[Fact]
	public void CompositeGeometryIsRead()
	{
		Assert.Equal((0, 3), CountFor(&Module1.C_GETCOMPOSITESTRUCTUREPOINTCOUNT, 1));
		Assert.Equal((0, 10.0), LevelFor(&Module1.C_GETLOWESTOPENINGUPSTREAMFORCOMPOSITSTRUCTURENO, 1));
		Assert.Equal((0, 9.8), LevelFor(&Module1.C_GETLOWESTOPENINGDOWNSTREAMFORCOMPOSITSTRUCTURENO, 1));
	}

	[Fact]
	public void CompositeIsEvaluatedAtTwoLevels()
	{
		// With heads 1.0 and 0.5, Q = 6.82 + about 1.206 ≈ 8.026 and dQ/dHus = 10.23 + about 3.617
		// ≈ 13.847; dQ/dHds is 0 because upstream is higher.
		Assert.Equal((0, Math.Round(1.705 * 4 + 1.705 * 2 * Math.Pow(0.5, 1.5), 9), Math.Round(1.5 * 1.705 * 4 + 1.5 * 1.705 * 2 * Math.Sqrt(0.5), 9), 0), Evaluate());
	}

	[Fact]
	public void EachStructureOfAnEvaluatedCompositeHasItsFlow()
	{
		// The flows read what this evaluation left in each weir, so it has to run first.
		Evaluate();
		Assert.Equal((0, 1.705 * 4, 1.5 * 1.705 * 4, 0), Flow(1, 1));
		Assert.Equal((0, Math.Round(1.705 * 2 * Math.Pow(0.5, 1.5), 9), Math.Round(1.5 * 1.705 * 2 * Math.Sqrt(0.5), 9), 0), Flow(2, 1));
	}

	[Fact]
	public void EveryEntryPointReportsNoInstanceBeforeCreationAndAfterRelease()
	{
		// Released first to test the state before creation, then created and released through the
		// entry point to test the state after release.
		StructureContainer.Release();
		AssertNoInstance();
		StructureContainer.CreateInstance();
		Clear(&Module1.C_RELEASEOBJECT2);
		AssertNoInstance();
	}

	[Fact]
	public void DiagnosticsMissingAfterCreateInstanceFailWithStatusOne()
	{
		// With an instance but no diagnostics, the diagnostic entry points report 1 rather than
		// the no-instance status.
		StructureContainer.CreateInstance();
		StructureContainer.Diagnostics = null;
		Assert.All(DiagnosticStatuses(), rc => Assert.Equal(1, rc));
	}

	[Fact]
	public void BadNumbersAndLocationsFailWithStatusOne()
	{
		// Messages are numbered from 1, so 0 and 3 both fall outside the two errors.
		Assert.Equal(1, Message(&Module1.C_GETERRORNO, 0).rc);
		Assert.Equal(1, Message(&Module1.C_GETERRORNO, 3).rc);
		// The second composite's location has no points, so the count keeps its -1 sentinel.
		Assert.Equal((1, -1), CountFor(&Module1.C_GETCOMPOSITESTRUCTUREPOINTCOUNT, 2));
	}
}
