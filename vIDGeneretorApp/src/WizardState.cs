/*
 * Named states with exit as 0, and pin, input and vid as 1 to 3.
 */
namespace vIDGeneretorApp
{
    public enum WizardState
    {
        exit = 0,
        pin,
        input,
        vid
    }
}
