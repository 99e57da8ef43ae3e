using System.Linq;

namespace Seldavik.Custom.Privalix.Test
{
  /// <summary>
  /// interface for the generator layer, used for ramp or sine signals
  /// Contract:
  /// <para> Next, Nextblock or reset before dealing with a new speccimen (or when the domain does not advance as expected) </para>
  /// <para> reset() short-cuts to the next frequency analysis speccimen and packet with new offset </para>
  /// <para>Next(); must be called before access is allowed, Next;  Ensures that for CurrentCount==0 no generator computations are made and the default data is presented</para>
  /// <para> Next() and NextBlock() must be strictly sequential in calls back to back</para>
  /// <para> If NextBlock(); is not strictly ahead of Next() and after a packet containing 10 blocks, all data will move ahead >30 samples and the cycle will start from scratch</para>
  /// </summary>
  internal interface IGenerator
  {
    //resets all to originals
    void Reset();

    //increments current value
    void Next();

    //generates the next block, incrementing 30 times
    void NextBlock();

    int CurrentCount { get; }

    double Value { get; }

    double Timestamp { get; }
  }
}
