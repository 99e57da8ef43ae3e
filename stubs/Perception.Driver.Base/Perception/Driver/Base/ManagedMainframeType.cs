// Stand-in for the driver server's framework (Perception.Driver.Base): the hardware family a managed mainframe presents
// itself as to the server.
namespace Perception.Driver.Base
{
	public enum ManagedMainframeType
	{
		QUASAR,
		SYNERGY64,
		BLACKHAWK64,
	}
}
