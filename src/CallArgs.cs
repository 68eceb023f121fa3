/// <summary>
/// Pairs a function name with an optional string payload; the one-argument constructor leaves data
/// null.
/// </summary>
public class CallArgs {
	public string functionName;
	public string data;
	
	public CallArgs(string functionName)
	{
		this.functionName = functionName;
		this.data = null;
	}
	
	public CallArgs(string functionName, string data)
	{
		this.functionName = functionName;
		this.data = data;
	}
}
