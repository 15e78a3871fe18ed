/*
 * Wraps either a COM object or an ordinary .NET object and reaches its methods and properties by
 * name at run time. Each factory fills the type, the instance and the COM flag, and every later
 * call reads them. Method calls and property reads go through Type.InvokeMember. Property writes
 * first turn DBNull and empty strings into null, then use InvokeMember for COM objects or a
 * PropertyInfo with type conversion for .NET objects. Dispose releases the COM reference only when
 * the COM flag is set.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelbefen.TempAnalyse.Report
{
    /// <summary>
    /// 动态调用外部对象
    /// </summary>
    internal class Variant : IDisposable
    {
        private object _obj;//引用的对象

        /// <summary>
        /// Members are looked up on this type, not on the instance, so every late-bound call
        /// depends on it being set by a factory.
        /// </summary>
        private System.Type _objType;
        /// <summary>
        /// Decides between the COM and reflection paths in SetPropertyValue, and whether Dispose
        /// releases anything.
        /// </summary>
        private bool _isComObj = false;
        private Variant()
        {
        }
        public static Variant CreateComInstance(string progID)
        {
            Variant variant = new Variant();
            try
            {
                // GetTypeFromProgID returns null for an unregistered ProgID, and
                // Activator.CreateInstance then throws ArgumentNullException.
                variant._objType = System.Type.GetTypeFromProgID(progID);
            }
            catch (NotImplementedException)
            {
                // A runtime without COM activation (Mono) takes the loaded class that carries this ProgId.
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (System.Type type in assembly.GetTypes())
                        foreach (ProgIdAttribute progId in type.GetCustomAttributes(typeof(ProgIdAttribute), false))
                            if (progId.Value == progID)
                                variant._objType = type;
            }
            variant._obj = Activator.CreateInstance(variant._objType);
            // Set to true whichever branch supplied the type.
            variant._isComObj = true;
            return variant;
        }
        public static Variant CreateInstance(string objectTypeName)
        {
            Variant variant = new Variant();
            // Type.GetType finds a type by bare name only in the calling assembly or mscorlib;
            // other types need an assembly-qualified name, or it returns null.
            variant._objType = System.Type.GetType(objectTypeName);
            variant._obj = Activator.CreateInstance(variant._objType);
            return variant;
        }
        public static Variant CreateInstance(object obj)
        {
            Variant variant = new Variant();
            variant._objType = obj.GetType();
            variant._obj = obj;
            // A runtime-callable wrapper reports its type as System.__ComObject, so only such
            // objects take the COM path and are released on Dispose.
            variant._isComObj = obj.GetType().ToString() == "System.__ComObject";
            return variant;
        }
        public int ReleaseComObject()
        {
            try
            {
                // Marshal.ReleaseComObject returns the remaining reference count; non-COM wrappers
                // throw instead.
                if (_isComObj)
                    return Marshal.ReleaseComObject(_obj);
                else
                    throw new Exception("_obj is not com Object");
            }
            catch
            { throw; }
        }
        public object InvokeMethod(string methodName, params object[] parameters)
        {
            try
            {
                // An exception thrown by the target method arrives wrapped in a
                // TargetInvocationException.
                return _objType.InvokeMember(methodName, System.Reflection.BindingFlags.InvokeMethod, null, _obj, parameters);
            }
            catch
            { throw; }
        }

        public object GetPropertyValue(string propertyName, params object[] parameters)
        {
            try
            {
                // For an indexed property, parameters carries the index arguments.
                return _objType.InvokeMember(propertyName, System.Reflection.BindingFlags.GetProperty, null, _obj, parameters);
            }
            catch
            {
                throw;
            }
        }

        public void SetPropertyValue(string propertyName, object value, params object[] parameters)
        {
            // DBNull from data sources and an empty string are both written as null, so "" never
            // reaches the target property.
            if (value is DBNull)
                value = null;
            string strValue = value as string;
            if (strValue != null && strValue.Length == 0)
                value = null;
            if (_isComObj)
            {
                try
                {
                    // For SetProperty the index arguments go first and the new value follows
                    // them. With parameters {2}, para is {2, value}.
                    object[] para = new object[parameters.Length + 1];
                    Array.Copy(parameters, 0, para, 0, parameters.Length);
                    para[parameters.Length] = value;
                    _objType.InvokeMember(propertyName, System.Reflection.BindingFlags.SetProperty, null, _obj, para);
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                // The lookup matches public members by exact, case-sensitive name; no match leads
                // to the error below.
                System.Reflection.PropertyInfo pi = _objType.GetProperty(propertyName);
                if (pi != null)
                {
                    if (pi.CanWrite)
                    {
                        try
                        {
                            // Null is passed through unconverted, and interface-typed properties
                            // take the value as is, because Convert.ChangeType cannot target an
                            // interface. Other values are converted to the property type first (for
                            // int? to int, an enum from its name or number), so a string "12"
                            // becomes 12 for an int property.
                            System.Type targetType = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                            pi.SetValue(_obj, value == null ? null : pi.PropertyType.IsInterface ? value : targetType.IsEnum ? Enum.Parse(targetType, value.ToString()) : Convert.ChangeType(value, targetType), parameters);
                        }
                        catch (Exception ex)
                        {
                            // Setter exceptions come wrapped by reflection, so the inner message
                            // is shown when there is one.
                            throw new Exception(
                                string.Format("设置属性{0}时出错！属性的类型是{1}值的类型是{2} 错误信息：{3}",
                                pi.Name, pi.PropertyType.FullName, value == null ? "null" : value.GetType().FullName, ex.InnerException == null ? ex.Message : ex.InnerException.Message));
                        }

                    }
                    else
                    {
                        // The message of this exception is the property's type name.
                        throw new Exception(pi.PropertyType.ToString());
                    }
                }
                else
                {
                    throw new Exception(string.Format("{0}属性未在{1}中定义！", propertyName, _obj.GetType().FullName));
                }
            }
        }
        /// <summary>
        /// Lets callers write v["Name"] = x or v["Cells", 1, 2] with index arguments after the
        /// name.
        /// </summary>
        public object this[string propertyName, params object[] parameters]
        {
            get
            {
                return this.GetPropertyValue(propertyName, parameters);
            }

            set
            {
                this.SetPropertyValue(propertyName, value, parameters);
            }
        }

        /// <summary>
        /// 释放实例对应的COM对象
        /// </summary>
        public void Dispose()
        {
            // Releases one reference; .NET objects need no release here.
            if (_isComObj)
                Marshal.ReleaseComObject(_obj);
        }
    }
}
