using ElleLia.Core.Architecture.Data;

namespace ElleLia.Core.Architecture.Logic
{
    public interface ILogicManager<out TContainer> where TContainer : ISceneContainer
    {
        TContainer Container { get; }
    }

    /// <summary>
    /// A manager that becomes an element of its container as it is created.
    /// </summary>
    public abstract class LogicManager<TContainer> : ILogicManager<TContainer> where TContainer : ISceneContainer
    {
        public TContainer Container { get; }

        protected LogicManager(TContainer p_container)
        {
            Container = p_container;
            Container.AddElement(this);
        }
    }
}
