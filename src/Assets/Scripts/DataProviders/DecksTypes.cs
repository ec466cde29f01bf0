namespace DecksTypes
{
}
