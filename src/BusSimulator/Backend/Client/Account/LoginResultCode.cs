namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// How a login ended when the back end answered: into an existing account, into an account it has
    /// just created, no account for these credentials (and none was to be created), or logged in while
    /// the device is linked to another account, so it could not be linked to this one.
    /// </summary>
    public enum LoginResultCode
    {
        Success,
        NewAccount,
        AccountNotFound,
        DeviceLinkedToOtherAccount
    }
}
