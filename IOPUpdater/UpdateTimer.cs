/*
 * Declares an empty internal class whose constructor does nothing.
 */
namespace IOPUpdater
{
    internal class UpdateTimer1
    {
        public UpdateTimer1()
        {
        }
    }
}
