/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace TalriVo
{
    public delegate void RunAnimationDelegate();
}
