namespace LF.Cards.Special
{
}
