namespace UVComponent.Architecture
{
}
