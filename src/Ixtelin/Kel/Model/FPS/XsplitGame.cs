namespace Ixtelin.Kel.Model.FPS
{
    /// <summary>
    /// The game that the engine captures; it is handed to the engine as it is.
    /// </summary>
    public class XsplitGame
    {
    }
}
