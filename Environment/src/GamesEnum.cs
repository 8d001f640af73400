/*
 * Lists the supported games and two mod install states.
 */
namespace Environment
{
	public enum GamesEnum
	{
        CnCGenerals,
        UnrealTournament,
        Battlefield
	}
	public enum ModInstalleEnum
	{
		ModExists,
		FileExists
	}

}
