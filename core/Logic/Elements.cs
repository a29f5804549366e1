/*
 * Optional element hooks; SceneContainer calls each from its Start, Update or OnDestroy.
 */
namespace ElleLia.Core.Architecture.Logic
{
    public interface IInitializeElement
    {
        void InitializeElement();
    }

    public interface ITickElement
    {
        void TickElement();
    }

    public interface IDisposeElement
    {
        void DisposeElement();
    }
}
