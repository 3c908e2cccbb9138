namespace Melmedex.EngineeringData.Core
{
    /// <summary>
    /// NoState means the object could not be rated, as when a value is missing or no property is
    /// active.
    /// </summary>
    public enum EnumState
    {
        Pass,
        Fail,
        NoState
    }

    // The state of an object, with the message that explains it
    public interface IState
    {
        EnumState State { get; }

        string Message { get; }
    }

    public class EDState : IState
    {
        public EDState(EnumState state, string message)
        {
            State = state;
            Message = message;
        }

        public EnumState State { get; private set; }

        public string Message { get; private set; }
    }

    // A plug-in named in EngineeringData.config that returns the state of the objects it supports
    public interface IStateIdentifier
    {
        IState CheckState(object edObject, out bool isSupported);
    }
}
