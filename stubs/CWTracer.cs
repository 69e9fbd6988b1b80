// Stand-in for the tracer that the library imports (it can't be had here): it writes each trace
// line to standard output.
namespace CodeWrights.Tracer
{
	using System;

	public enum eDDModuleTrace
	{
		HASHTABLE
	}

	public enum eDDLogLevels
	{
		Debug
	}

	public class CWTracer
	{
		public void Trace(eDDModuleTrace module, eDDLogLevels level, string text)
		{
			Console.WriteLine(module + " " + level + ": " + text);
		}
	}
}
