/*
 * Exception for a plug-in type that lacks required metadata or validation. It stores the kind of
 * problem and the offending type, and builds its message from them.
 */
using System;

namespace Spaces.Controls
{
    public class PlugException : Exception
    {
        PlugExceptionType _PlugExceptionType;
        Type _Type;

        public PlugExceptionType PlugExceptionType
        {
            get { return _PlugExceptionType; }
        }

        /// <summary>
        /// 引发异常的类型
        /// </summary>
        public Type Type {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Both values are set here; Type stays settable afterwards.
        /// </summary>
        public PlugException(PlugExceptionType eType,Type type) {
            this.Type = type;
            _PlugExceptionType = eType; }


        public override string Message
        {
            get
            {
                // Each known kind formats a message with Type.Name, so Type must be non-null for
                // these; any other kind falls back to the base message.
                switch (this.PlugExceptionType)
                {
                    case PlugExceptionType.PlugDisplayNameNotFound:
                        return string.Format("插件 {0} 没有指定名称! 请在类上应用属性 [PlugDisplayName(\"您的插件名\")]",this.Type.Name);
                    case PlugExceptionType.PlugDescriptionNotFound:
                        return string.Format("插件 {0} 说明没有指定 请在类上应用属性 [PlugDescription(\"您的插件说明\")]",this.Type.Name);
                    case PlugExceptionType.PlugTitleNotFound:
                        return string.Format("插件 {0} 标题没有指定 请在类上应用属性 [PlugTitle(\"您的插件说明\")]", this.Type.Name);
                    case PlugExceptionType.PlugNotValid:
                        return string.Format("插件{0}尚未通过官方验证 ,将限制并发数! 如何验证请查询http://plugins.example ",this.Type.Name);
                    default:
                        return base.Message;
                }
            }
        }

    }
}
