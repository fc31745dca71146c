namespace IOPUpdater
{
    // Explains the V4.X pool checkbox of the language panel ("sinamics" pool)
    public class WhatIsThisV4 : WizardQuery
    {
        public WhatIsThisV4()
            : base("V4.X is the SINAMICS parameter set (\"sinamics\" pool).\r\nInstall it to use the IOP with drives that have firmware V4.x.")
        {
            // This replaces the "Wizard Package" title set by the WizardQuery constructor.
            Text = "What is V4.X?";
        }
    }
}
