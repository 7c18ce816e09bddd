/// <summary>
/// Tags the authentication provider in one byte; None is set to 255 rather than 0.
/// </summary>
public enum CustomAuthenticationType : byte
{
	Custom = 0,
	Steam = 1,
	Facebook = 2,
	None = byte.MaxValue,
}
