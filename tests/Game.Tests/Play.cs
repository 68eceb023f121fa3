using System.IO;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host in-process on a script of typed commands and returns what it printed; the game's objects stay
// in place afterwards for the test to look at.
public static class Play
{
	public static string Run(string script, params string[] args)
	{
		StringWriter output = new StringWriter();
		Program.Run(new StringReader(script), output, args);
		return output.ToString();
	}
}
