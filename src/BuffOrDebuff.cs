/// <summary>
/// Two-value enum that marks something as either a Buff or a Debuff.
/// </summary>
public enum BuffOrDebuff
{
    Buff,
    Debuff,
}
