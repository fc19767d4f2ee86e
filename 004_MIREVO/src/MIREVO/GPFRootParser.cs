/*
 * Declares a parameterless callback that returns a GPResult.
 */
using System.Windows;

using MIREVO;

using System.Windows.Controls;


namespace MIREVO
{
    public delegate GPResult IncrementSkipInitialNodesDelegate();
}
