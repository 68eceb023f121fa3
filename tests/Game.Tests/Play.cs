using System.IO;

// Runs the host in-process on a script of typed commands and returns what it printed.
public static class Play
{
	public static string Run(string script, params string[] args)
	{
		StringWriter output = new StringWriter();
		Program.Run(new StringReader(script), output, args);
		return output.ToString();
	}
}
