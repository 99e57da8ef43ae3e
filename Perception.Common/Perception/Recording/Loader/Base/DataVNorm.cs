namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// The scaling of a channel's raw values from x0 on: y = raw * yStep + y0, with the range to display.
    /// </summary>
    public class DataVNorm
    {
        public DataVNorm(double x0, double y0, double yStep)
        {
            X0 = x0;
            Y0 = y0;
            YStep = yStep;
        }

        public double X0 { get; private set; }

        public double Y0 { get; private set; }

        public double YStep { get; private set; }

        public double DisplayFrom { get; set; }

        public double DisplayTo { get; set; }

        public double Scale(double Raw)
        {
            return Raw * YStep + Y0;
        }
    }
}
