// Stand-in for the Unibill demo's IMGUI combo box (Unibill.Demo.ComboBox): src creates one and never
// draws it, so it is a plain empty class. Not the real library.
namespace Unibill.Demo
{
	public class ComboBox { }
}
