// Stands in for the EasyButtons inspector plug-in: the ButtonMode that src/EasyButtons/ButtonAttribute.cs takes.
namespace EasyButtons
{
    public enum ButtonMode
    {
        AlwaysEnabled
    }
}
