/*
 * Exposes the shared structure collection to native callers through entry points that take raw
 * pointers and report status through rc. Most calls first ask StructureContainer.GetInstance() for
 * the collection and write a fixed negative code when there is none. Otherwise they write 0 on
 * success, or 1 when an exception is caught, such as a bad item number. Item numbers from the
 * caller are 1-based and become 0-based list indexes. Message text goes into caller buffers
 * through CopyStringToCharP.
 */
using System;
using DHI.Mike1D.Generic;
using DHI.Mike1D.StructureModule;

internal static partial class Module1
{
	/// <summary>
	/// Drops both the collection and the diagnostics and writes 0 whatever their state; every later
	/// call that checks GetInstance then gets the no-instance code until a new collection is
	/// created.
	/// </summary>
	internal static unsafe void C_RELEASEOBJECT2(int* rc)
	{
		StructureContainer.Release();
		*rc = 0;
	}

	internal static unsafe void C_GETNUMBEROFERRORS(int* nErrorCount, int* rc)
	{
		// With no collection only rc is written and the count is left untouched, so the caller
		// must test rc before using the count.
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
		else
		{
			// Diagnostics is a separate static from the collection; if it is null while the
			// collection exists, this read throws and rc becomes 1.
			try
			{
				*nErrorCount = StructureContainer.Diagnostics.ErrorCountRecursive;
				*rc = 0;
			}
			catch (Exception)
			{
				*rc = 1;
			}
		}
	}

	internal static unsafe void C_GETERRORNO(int* nErrorNo, sbyte* lpszErrorMessage, int* rc, int len)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// The caller's number is 1-based: nErrorNo 1 reads element 0, while 0 or a number
			// above the error count throws and is reported as rc 1.
			CopyStringToCharP(StructureContainer.Diagnostics.ErrorsRecursive[*nErrorNo - 1].Message, lpszErrorMessage, len);
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_CLEARERRORS(int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			StructureContainer.Diagnostics.ClearIssuesRecursive();
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_GETNUMBEROFWARNINGS(int* nWarningCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
		else
		{
			// Warnings are counted through the list's Count, whereas errors use
			// ErrorCountRecursive.
			try
			{
				*nWarningCount = StructureContainer.Diagnostics.WarningsRecursive.Count;
				*rc = 0;
			}
			catch (Exception)
			{
				*rc = 1;
			}
		}
	}

	internal static unsafe void C_GETWARNINGNO(int* nWarningNo, sbyte* lpszWarningMessage, int* rc, int len)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// Same 1-based indexing as the error message lookup; an out-of-range number ends as rc
			// 1 with the buffer left unwritten.
			CopyStringToCharP(StructureContainer.Diagnostics.WarningsRecursive[*nWarningNo - 1].Message, lpszWarningMessage, len);
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_CLEARWARNINGS(int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
	}

	internal static unsafe void C_GETNUMBEROFHINTS(int* nHintCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
		else
		{
			try
			{
				*nHintCount = StructureContainer.Diagnostics.HintsRecursive.Count;
				*rc = 0;
			}
			catch (Exception)
			{
				*rc = 1;
			}
		}
	}

	internal static unsafe void C_GETHINTNO(int* nHintNo, sbyte* lpszHintMessage, int* rc, int len)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			CopyStringToCharP(StructureContainer.Diagnostics.HintsRecursive[*nHintNo - 1].Message, lpszHintMessage, len);
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_CLEARHINTS(int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
	}

	internal static unsafe void C_GETNUMBEROFSTRUCTURES(int* nStructuresCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
		else
		{
			// Counts only the plain structures; composite structures are counted by the next
			// method.
			try
			{
				*nStructuresCount = StructureContainer.GetInstance().Structures.Count;
				*rc = 0;
			}
			catch (Exception)
			{
				*rc = 1;
			}
		}
	}

	internal static unsafe void C_GETNUMBEROFCOMPOSITSTRUCTURES(int* nCompositStructuresCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
		}
		else
		{
			try
			{
				*nCompositStructuresCount = StructureContainer.GetInstance().CompositStructures.Count;
				*rc = 0;
			}
			catch (Exception)
			{
				*rc = 1;
			}
		}
	}

	internal static unsafe void C_GETCOMPOSITESTRUCTUREPOINTCOUNT(int* nCompositeStructureNo, int* nPointCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// The cast yields null when the composite's location is not two-dimensional; rc is
			// then 1 and nPointCount is left unwritten.
			ITwoDLocation location = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1].Location as ITwoDLocation;
			if (location == null)
			{
				*rc = 1;
				return;
			}
			*nPointCount = location.Points.Count;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_GETLOWESTOPENINGDOWNSTREAMFORCOMPOSITSTRUCTURENO(int* nCompositeStructureNo, double* dLowestOpening, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// The composite's downstream invert level is reported as its lowest downstream
			// opening; the upstream twin below reads InvertLevelUpstream instead.
			ICompositStructure composite = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1];
			*dLowestOpening = composite.InvertLevelDownstream;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_GETLOWESTOPENINGUPSTREAMFORCOMPOSITSTRUCTURENO(int* nCompositeStructureNo, double* dLowestOpening, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			ICompositStructure composite = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1];
			*dLowestOpening = composite.InvertLevelUpstream;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_EVALUATECOMPOSITSTRUCTURENO(int* nCompositeStructureNo, double* dUpstreamH, double* dDownStreamH, double* pdQ, double* pdDqDhus, double* pdDqDhs, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			ICompositStructure composite = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1];
			// The levels are set first, and only then are Discharge and its derivatives with
			// respect to the upstream and downstream levels copied out to the caller.
			composite.SetWaterLevels(*dUpstreamH, *dDownStreamH);
			*pdQ = composite.Discharge;
			*pdDqDhus = composite.dDischargedUpStreamWaterLevel;
			*pdDqDhs = composite.dDischargedDownStreamWaterLevel;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	internal static unsafe void C_GETNUMBEROFSTRUCTURESFORCOMPOSITSTRUCTURENO(int* nCompositeStructureNo, int* pnStructureCount, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// This count is the valid range, 1 to count, for nStructureNo in the per-structure
			// flow query below.
			ICompositStructure composite = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1];
			*pnStructureCount = composite.Structures.Count;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	/// <summary>
	/// The structure number comes before the composite number in the argument list, and both are
	/// 1-based.
	/// </summary>
	internal static unsafe void C_GETFLOWFORSTRUCTURENOINCOMPOSITSTRUCTURENO(int* nStructureNo, int* nCompositeStructureNo, double* pdQ, double* pdDqDhus, double* pdDqDhs, int* rc)
	{
		if (StructureContainer.GetInstance() == null)
		{
			*rc = -2147024890;
			return;
		}
		try
		{
			// No water levels are passed or set here; the member's Discharge and derivatives are
			// read as they stand.
			IStructure structure = StructureContainer.GetInstance().CompositStructures[*nCompositeStructureNo - 1].Structures[*nStructureNo - 1];
			*pdQ = structure.Discharge;
			*pdDqDhus = structure.dDischargedUpStreamWaterLevel;
			*pdDqDhs = structure.dDischargedDownStreamWaterLevel;
			*rc = 0;
		}
		catch (Exception)
		{
			*rc = 1;
		}
	}

	/// <summary>
	/// Writes text into the caller's fixed-length buffer of len bytes, one byte a character, cut at
	/// len and filled with blanks after it.
	/// </summary>
	internal static unsafe void CopyStringToCharP(string text, sbyte* buffer, int len)
	{
		for (int i = 0; i < len; i++)
		{
			// Example: text "ab" with len 4 writes 'a', 'b', ' ', ' '; no terminating zero is
			// added, so exactly len bytes are written.
			buffer[i] = (sbyte)(i < text.Length ? text[i] : ' ');
		}
	}
}
