/*
 * Declares a class that has no members.
 */
namespace BradaRio.Views
{
    public class LinkingBomb
    {
    }
}
