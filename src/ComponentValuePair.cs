/// <summary>
/// Holds a component string and a value string, both set once by the constructor and then
/// read-only; null is accepted unchecked.
/// </summary>
public sealed class ComponentValuePair
{
	public string Component
	{
		get
		{
			return this.component;
		}
	}

	public string Value
	{
		get
		{
			return this.value;
		}
	}

	public ComponentValuePair(string component, string value)
	{
		this.component = component;
		this.value = value;
	}

	readonly string component;

	readonly string value;
}
