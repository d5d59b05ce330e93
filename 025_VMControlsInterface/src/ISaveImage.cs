namespace VMControls.Interface
{
    /// <summary>
    /// A module that saves the image together with the display items of other modules: it listens
    /// to the display objects of each module it links, so that their changes reach what it saves.
    /// </summary>
    public interface ISaveImage
    {
        void AddObjectListener(IVmModule target);

        void RemoveObjectListener(IVmModule target);
    }
}
