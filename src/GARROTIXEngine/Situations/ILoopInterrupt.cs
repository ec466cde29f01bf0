namespace GARROTIX
{
    /* An entry that LoopInterrupts holds until its point in the loop is flushed. */
    public interface ILoopInterrupt
    {
    }
}
