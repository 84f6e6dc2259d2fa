/*
 * Keys for key events; None, zero, stands for an unmapped key.
 */
namespace XLib
{
    /// <summary>
    /// Keys reported in key events.
    /// </summary>
    public enum XKeys
    {
        None = 0,
        Escape,
        Back,
        Tab,
        Enter,
        Space,
        Delete,
        Left,
        Up,
        Right,
        Down,
        /// <summary>
        /// Digits and letters stay contiguous, so offsets work: XKeys.A + 2 is C.
        /// </summary>
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M,
        N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        OemMinus,
        OemPeriod,
        OemComma,
    }
}
