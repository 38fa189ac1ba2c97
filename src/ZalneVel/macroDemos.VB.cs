/*
 * Enable-state callbacks for command items. Each returns 1 to enable and 0 to disable, based on
 * whether a document is active and what type it is.
 */
using System;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Windows.Forms;
using System.IO.Compression;

namespace ZalneVel
{
    public partial class SwAddin513
    {
        #region Boolean 布尔竖立

        /// <summary>
        /// 有活动文档时可用
        /// </summary>
        public int EnablePMP()
        {
            // Enabled whenever any document is active, whatever its type.
            if (iSwApp.ActiveDoc != null)
                return 1;
            return 0;
        }

        /// <summary>
        /// 所有访问权限
        /// </summary>
        public int EnableAll()
        {
            // Always enabled, even with no document open.
            return 1;
        }

        /// <summary>
        /// 没有访问权限
        /// </summary>
        public int EnableNo()
        {
            // Always disabled.
            return 0;
        }

        /// <summary>
        /// 绘图文档时可用
        /// </summary>
        public int Enable2D()
        {
            ModelDoc2 swModel;

            // Enabled only when the active document is a drawing.
            if (iSwApp.ActiveDoc != null)
            {
                swModel = (ModelDoc2)iSwApp.ActiveDoc;
                //若为绘图文档时
                if (swModel.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
                {
                    return 1;
                }
            }
            return 0;
        }

        public int EnableASM()
        {

            ModelDoc2 swModel;

            // Enabled only when the active document is an assembly.
            if (iSwApp.ActiveDoc != null)
            {
                swModel = (ModelDoc2)iSwApp.ActiveDoc;
                //若为装配体文档时
                if (swModel.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
                {
                    return 1;
                }
            }
            return 0;
        }

        public int EnableASMAndDrw()
        {

            ModelDoc2 swModel;

            if (iSwApp.ActiveDoc != null)
            {
                swModel = (ModelDoc2)iSwApp.ActiveDoc;
                //非零件文档时
                if (swModel.GetType() != (int)swDocumentTypes_e.swDocPART)
                {
                    return 1;
                }
            }
            return 0;
        }
        #endregion

    }

}
