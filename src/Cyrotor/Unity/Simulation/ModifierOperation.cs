/*
 * The arithmetic a binary modifier applies between its left and right operands.
 */
namespace Cyrotor.Unity.Simulation
{
    public enum ModifierOperation
    {
        Addition,
        Subtraction,
        Multiplication,
        Division,
        Power,
        Percent,
    }
}
