namespace DRANOZA.Alvirex.Messaging
{
    /// <summary>
    /// Marks a message as a console command.
    /// </summary>
    public interface ICommand
    {
    }
}
