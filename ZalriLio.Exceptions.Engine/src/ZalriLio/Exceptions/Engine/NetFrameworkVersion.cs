namespace ZalriLio.Exceptions.Engine
{
	public enum NetFrameworkVersion
	{
		RunningFramework,
		NoFramework,
		Unknown,
		Net10,
		Net11,
		Net20,
		Net30,
		Net35,

		// The names the command line and the GUI use for the same versions.
		UseOptions = Unknown,
		NotUsed = NoFramework,
		V1_1 = Net11,
		V2_0 = Net20,
		V3_0 = Net30,
		V3_5 = Net35
	}
}
