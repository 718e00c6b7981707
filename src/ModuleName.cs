/// <summary>
/// Names of modules to go to with Module.Goto.
/// </summary>
public static class ModuleName
{
    public const string PAYMENT = Module.payment;
}
