/*
 * Holds one process-wide structure collection and diagnostics object in static fields;
 * CreateInstance fills the collection, Release clears both, and GetInstance hands the collection
 * out.
 */
using DHI.Mike1D.Generic;
using DHI.Mike1D.StructureModule;

public class StructureContainer
{
	private static StructureCollection struct_obj = null;

	public static IDiagnostics Diagnostics = null;

	public static int CreateInstance()
	{
		struct_obj = new StructureCollection();
		if (struct_obj != null)
		{
			return 0;
		}
		return -1;
	}

	public static int Release()
	{
		struct_obj = null;
		Diagnostics = null;
		return 0;
	}

	public static StructureCollection GetInstance()
	{
		return struct_obj;
	}
}
