namespace IOPUpdater
{
    // Explains the V3.X pool checkbox of the language panel ("gp" pool)
    public class WhatIsThisV3 : WizardQuery
    {
        public WhatIsThisV3()
            : base("V3.X is the general purpose parameter set (\"gp\" pool).\r\nInstall it to use the IOP with drives that have firmware V3.x.")
        {
            // Set after the base constructor, replacing its "Wizard Package" title.
            Text = "What is V3.X?";
        }
    }
}
