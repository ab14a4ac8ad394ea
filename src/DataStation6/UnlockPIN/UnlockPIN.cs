namespace UnlockPIN
{
    /// <summary>
    /// The Unlock-PIN check behind OBDLibWrapper.CheckPassword: answers the security level an
    /// Unlock-PIN grants a user of a protected program (0x00-0x0F), or 0xFF when it grants none.
    /// The scheme that issues Unlock-PINs is not in the repository, so no PIN can be confirmed
    /// here and every PIN is refused; none is made up.
    /// </summary>
    public static class UnlockPIN
    {
        public const byte Denied = 0xFF;

        public static byte CheckULP(string progKey, string userName, string unlockPin)
        {
            return Denied;
        }
    }
}
