/// <summary>
/// Values rise with verbosity from 0, so the order matters to any comparison between levels.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,			// Errors only
	Informational,		// Errors and some info
	Full,				// Everything
}
