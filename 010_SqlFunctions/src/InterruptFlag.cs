/*
 * Cooperative stop signal: after Signal, each ThrowIfInterrupted call throws
 * InterruptRequestException until Reset clears the flag.
 */
namespace SqlFunctions
{
    internal class InterruptFlag
    {
        private bool ISkippable;
        public void Signal()
        {
            ISkippable = true;
        }

        public void ThrowIfInterrupted()
        {
            if (ISkippable)
                throw new InterruptRequestException();
        }

        public void Reset()
        {
            ISkippable = false;
        }
    }
}
