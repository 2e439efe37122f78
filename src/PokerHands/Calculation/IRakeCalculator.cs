/*
 * Declares one calculation contract that maps a single input object to a result object.
 */
using BsZefxIarugh93AaXyb;
using u5MYOCIPMsF1S6TwF6Z;

namespace PokerHands.Calculation
{
    internal interface IRakeCalculator
    {
        vgG0RMIRA2lKHUirXuL Calculate(WtXdf3IVMhrSOhRPsZD input);
    }
}
