namespace LF.UI
{
}
