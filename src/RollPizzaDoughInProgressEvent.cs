/// <summary>
/// Internal class with no members and no payload.
/// </summary>
class RollPizzaDoughInProgressEvent { }
