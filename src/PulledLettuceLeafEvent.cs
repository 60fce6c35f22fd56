/// <summary>
/// Member-less class that carries nothing but its type.
/// </summary>
public class PulledLettuceLeafEvent { }
