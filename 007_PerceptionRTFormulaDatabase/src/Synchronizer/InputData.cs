/*
 * Pairs an input name with its SampleData; Available reflects only the plain segment, not the
 * timed one.
 */
namespace Perception.RTFormulaDatabase.Synchronizer
{
    class InputData
    {
        public InputData(string name)
        { 
            SampleData = new SampleData();
            Name = name;
        }

        public SampleData SampleData { get; private set; }
        public bool Available { get { return SampleData.DataAvailable; } }

        public string Name { get; }
    }
}
