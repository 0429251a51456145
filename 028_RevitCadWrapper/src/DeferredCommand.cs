/*
 * Holds one engine command's name, command text, option, arguments, result and executed flag, and
 * hands out Execute as an action that takes the Revit application.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

internal partial class DeferredCommand
{
    private string m_name;
    private string m_command;
    private string m_option;
    private List<object> m_arguments;
    private object m_result;
    private bool m_executed;

    public Action<UIApplication> GetInvokeDelegate()
    {
        return new Action<UIApplication>(Execute);
    }
}
