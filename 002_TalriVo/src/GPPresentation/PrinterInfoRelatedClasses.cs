using System.Windows.Controls;
using System.Windows;
using MIREVO;

namespace GPPresentation
{
}
