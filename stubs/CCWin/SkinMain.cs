// Stand-in for SkinMain of the CSkin skin library, which no package registry serves: a plain
// Form, so that changeIcon builds and shows without the skin.
namespace CCWin
{
    using System.Windows.Forms;

    public class SkinMain : Form
    {
    }
}
