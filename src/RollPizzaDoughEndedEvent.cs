/// <summary>
/// Internal, empty class identified only by its type.
/// </summary>
class RollPizzaDoughEndedEvent { }
