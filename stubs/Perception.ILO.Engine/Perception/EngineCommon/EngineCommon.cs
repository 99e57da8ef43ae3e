// Stand-in for the engine's common interfaces (Perception.EngineCommon).
namespace Perception.EngineCommon
{
	/// <summary>An object of the engine that has settings.</summary>
	public interface ICtrlEngineCommon
	{
	}

	/// <summary>Lets a plug-in adjust the capabilities the engine reports for a setting.</summary>
	public interface ICapabilitiesUpdater<T>
	{
		void Update(T item, object sender, ref Perception.ILO.Engine.Capabilities args);
	}
}
