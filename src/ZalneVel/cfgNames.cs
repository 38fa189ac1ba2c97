/*
 * Lists framework configuration keys with explicit, gapped integer values, so reordering members
 * never changes a key's number.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;

namespace ZalneVel
{
    #region 框架配置

    /// <summary>
    /// No member equals 0, so default(cfgNames) matches no named key.
    /// </summary>
    public enum cfgNames
    {
        lastUpdateVersion = 2,
        bAfterUpdate = 3,
        Debug = 4,
        useWebProxy = 14,
        useWebProxyAddress = 15,
        autoSaveAsDrawing = 16,
        autoAddAuthor = 17,
        ReNameInAsm = 18,
    }

    #endregion
}
