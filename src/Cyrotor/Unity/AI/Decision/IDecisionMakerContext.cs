/*
 * The context a decision maker evaluates its elements in: named values (such as "Input") are
 * registered on it before its prerequisites and formulas read them.
 */
namespace Cyrotor.Unity.AI.Decision
{
	public interface IDecisionMakerContext
	{
		void Register(string name, object value);
	}
}
