public enum ServerStatus
{
    Valid,
    PaymentRequired,
    Unauthorized,
    Error
}
