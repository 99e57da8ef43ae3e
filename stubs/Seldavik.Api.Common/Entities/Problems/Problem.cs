// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.Problems): a problem a call reports.
namespace Seldavik.Api.Common.Entities.Problems
{
    public class Problem
    {
        public Problem(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
