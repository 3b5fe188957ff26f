namespace CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot
{
    /// <summary>
    /// Tuning of the reboot steps: the pause of step 1, whether step 1 reads a status first, and
    /// how many times each of the four steps is tried.
    /// </summary>
    internal class RebootFeatures
    {
        private readonly int[] iterationsByStep = { 2, 1, 1, 1 };

        public RebootFeatures()
        {
            Step1Delay = 500;
            Step1AskStatus = true;
        }

        public int Step1Delay { get; set; }

        public bool Step1AskStatus { get; set; }

        /// <summary>
        /// Steps are numbered from 1; a step outside 1..4 is not tried.
        /// </summary>
        public int GetByRebootStep(int step)
        {
            if (step < 1 || step > iterationsByStep.Length)
            {
                return 0;
            }

            return iterationsByStep[step - 1];
        }
    }
}
