/*
 * Marked Obsolete; for an element of type T, yields its AI parameters and prerequisites as
 * sequences.
 */
namespace Cyrotor.Unity.AI
{
    using Cyrotor.Unity.Game;
    using Cyrotor.Unity.Simulation.Advanced;
    using System;
    using System.Collections.Generic;

    [Obsolete]
    public interface IAIEvaluationHelper<T>
    {
        IEnumerable<IAIParameter> GetAIParameters(T element);

        IEnumerable<Prerequisite> GetAIPrerequisites(T element);
    }
}
