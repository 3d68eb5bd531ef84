/*
 * Contract for a step run on one hour's state and a unit specification.
 */
using Vallavio.Lcc.Models;

namespace Vallavio.Lcc.Functions
{
    public interface IComponentFunction
    {
        void Execute(HourlyState state, AhuSpecification ahu);
    }
}
