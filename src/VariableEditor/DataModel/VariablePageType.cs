/*
 * Names the five page kinds by which the variable editor finds and merges pages.
 */
namespace MELSALIO.FXM.VariableEditor.DataModel
{
    public enum VariablePageType
    {
        Input,
        InputBits,
        Output,
        OutputBits,
        BitVariables
    }
}
