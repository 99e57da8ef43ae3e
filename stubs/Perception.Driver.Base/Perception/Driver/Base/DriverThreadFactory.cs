// Stand-in for the driver server's framework (Perception.Driver.Base): the factory of a driver's worker threads, handed
// to the configuration monitor. The plug-ins here only name it; the server's threading is not part of the stand-in.
namespace Perception.Driver.Base
{
	public interface IDriverThreadFactory
	{
	}

	public class DriverThreadFactory : IDriverThreadFactory
	{
		private readonly string m_strName;

		/// <summary>A factory for the threads of the driver called <paramref name="name"/>.</summary>
		public DriverThreadFactory(string name)
		{
			m_strName = name;
		}

		public override string ToString()
		{
			return m_strName;
		}
	}
}
