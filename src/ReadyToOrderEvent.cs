/// <summary>
/// Marker event that carries no data and signals readiness to order.
/// </summary>
public class ReadyToOrderEvent {}
