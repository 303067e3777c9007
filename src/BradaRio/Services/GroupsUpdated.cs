/*
 * Carries no data; its type alone is the information.
 */
namespace BradaRio.Services
{
    public class GroupsUpdated { }
}
