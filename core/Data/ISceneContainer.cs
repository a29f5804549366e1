namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// The elements of one scene: its logic managers and whatever else the game adds.
    /// </summary>
    public interface ISceneContainer
    {
        void AddElement(object p_element);

        /// <summary>
        /// The first element of type T; when it is absent, an error if p_isRequired, else null.
        /// </summary>
        T GetElement<T>(bool p_isRequired) where T : class;
    }
}
