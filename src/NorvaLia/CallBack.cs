/*
 * Declares a delegate type that takes two unsigned counts and returns an int.
 */
namespace NorvaLia
{
    public delegate int CallBack(uint nTotal, uint nDone);
}
