/*
 * Runs against an Engine and returns its results as a list of objects.
 */
namespace Cyrotor.Query
{
    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using System.Collections.Generic;

    public interface IQuery
    {
        List<object> Execute(Engine engine);
    }
}
