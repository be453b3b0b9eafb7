using System.Windows.Forms;

namespace LA2R3AcyclicsampleCsharp
{
}
