/// <summary>
/// Internal, field-less class whose type is its only content.
/// </summary>
class RollPizzaDoughStartedEvent { }
