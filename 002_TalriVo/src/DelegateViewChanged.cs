using System;

namespace TalriVo
{
    /// <summary>Delegate method wich is used to send ViewChanges message.</summary>
    /// <param name="ViewChangeAction">ViewChangeAction has to be one of flags.</param>
    public delegate MIREVO.GPResult DelegateViewChanged(EViewChangeAction ViewChangeAction);
}
