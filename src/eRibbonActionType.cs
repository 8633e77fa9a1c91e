/*
 * Lists the kinds of ribbon action a RibbonActionArgument can carry; NoAction is first, so it is
 * the default value, 0.
 */
namespace Symenex.Ribbon.Common
{
    public enum eRibbonActionType
    {
        NoAction,
        ShowTaskPane,
        ShowTaskPaneExclusively,
        HideTaskPane,
        DestroyTaskPane,
        RibbonRefresh,
        CreateSharedObjects,
        ShowTaskPaneOrUpdate,
        Execute,
        TaskPaneActive,
        DocumentSupported,
    }
}
