namespace GARROTIX
{
    /* A condition on the person who may confess a sin (SinData.CheckConstraints). */
    public abstract class ISinConstraint
    {
        public abstract bool Check(IPerson person);
    }
}
