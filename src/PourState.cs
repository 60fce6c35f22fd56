/// <summary>
/// Whether a bottle or can is pouring: None until the pour starts, Completed once it is done.
/// </summary>
public enum PourState
{
    None,
    Start,
    Completed
}
