using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

internal partial class DeferredCommand
{
    public DeferredCommand(int moduleType, string command, string option)
    {
        m_name = ((NativeRecord8F.ModuleKind)moduleType).ToString();
        m_command = command;
        m_option = option;
        m_arguments = new List<object> { moduleType };
    }

    /// <summary>
    /// Runs the command in the engine with the UI application Revit hands over.
    /// </summary>
    public void Execute(UIApplication application)
    {
        RevitCadWrapper.App.m_uiApp = application;
        m_result = Module1.RunNetCalcCommand((int)m_arguments[0], m_command, m_option);
        m_executed = true;
    }
}
