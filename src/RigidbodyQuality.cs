/// <summary>
/// Four rigidbody quality levels, declared in order from Default to High.
/// </summary>
public enum RigidbodyQuality 
{
    Default,
    Low, 
    Medium, 
    High
}
