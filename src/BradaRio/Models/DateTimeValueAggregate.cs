/*
 * Names the ways a series of dated values can be reduced to one value.
 */
namespace BradaRio.Models
{
    public enum DateTimeValueAggregate
    {
        Average,
        Max,
        Min,
        Sum
    }
}
