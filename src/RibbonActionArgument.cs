/*
 * Carries a ribbon action request from a sender to a Ribbon_ActionRequest handler. It holds the
 * Word application and document the request concerns, the action type, string parameters and a
 * settable Answer flag.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Symenex.Ribbon.Common
{
    public delegate void Ribbon_ActionRequest(object sender, RibbonActionArgument e);

    public class RibbonActionArgument : IDisposable
    {
        Document _documentWord;
        Application _applicationWord;
        eRibbonActionType _actionRibbonType;
        string[] stringsParameters;

        public bool Answer { get; set; }

        public Document Document
        {
            get { return _documentWord; }
            set { _documentWord = value; }
        }

        public Application Word
        {
            get { return _applicationWord; }
            set { _applicationWord = value; }
        }

        public eRibbonActionType ActionType
        {
            get { return _actionRibbonType; }
            set { _actionRibbonType = value; }
        }

        public string[] Parameters
        {
            get { return stringsParameters; }
            set { stringsParameters = value; }
        }
        #region IDisposable Members

        /// <summary>
        /// Dispose only drops the references to the Word application and document; it does not
        /// close or release them, and ActionType, Parameters and Answer keep their values.
        /// </summary>
        public void Dispose()
        {
            if (_applicationWord != null)
                _applicationWord = null;

            if (_documentWord != null)
                _documentWord = null;
        }

        #endregion
    }
}
