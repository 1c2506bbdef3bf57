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
		Net35
	}
}
