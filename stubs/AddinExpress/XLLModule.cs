// Stand-in for Add-in Express's XLL module (AddinExpress.MSO.ADXXLLModule) and its function and
// parameter descriptors: when Excel registers the XLL, each XLL module of the add-in is created
// and each described function is registered with Excel, calling the module's static method of
// that name with the arguments converted as an XLL receives them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Office.Interop.Excel;

namespace AddinExpress.MSO
{
    /// <summary>Excel's error values, as a worksheet function gets or returns them.</summary>
    public enum ADXExcelError
    {
        xlErrorNull = 2000, xlErrorDiv0 = 2007, xlErrorValue = 2015, xlErrorRef = 2023,
        xlErrorName = 2029, xlErrorNum = 2036, xlErrorNA = 2042
    }

    public delegate void ADXBeforeDisplayAlerts_EventHandler(object sender, ADXBeforeDisplayEventArgs e);

    public class ADXBeforeDisplayEventArgs : EventArgs
    {
        public ADXBeforeDisplayEventArgs(string text) { Text = text; }
        public string Text { get; private set; }
        public bool Handled { get; set; }
    }

    public class ADXExcelFunctionCategory : Component
    {
        public ADXExcelFunctionCategory(IContainer container) { container.Add(this); }
        public string CategoryName { get; set; }
        public List<ADXExcelFunctionDescriptor> FunctionDescriptors { get; } = new List<ADXExcelFunctionDescriptor>();
    }

    public class ADXExcelFunctionDescriptor : Component
    {
        public ADXExcelFunctionDescriptor(IContainer container) { container.Add(this); }
        public string Description { get; set; }
        public string FunctionName { get; set; }
        public bool IsHidden { get; set; }
        public List<ADXExcelParameterDescriptor> ParameterDescriptors { get; } = new List<ADXExcelParameterDescriptor>();
    }

    public class ADXExcelParameterDescriptor : Component
    {
        public ADXExcelParameterDescriptor(IContainer container) { container.Add(this); }
        public bool AcceptAsArray { get; set; }
        public string Description { get; set; }
        public string ParameterName { get; set; }
    }

    public class ADXXLLModule : Component
    {
        private const int EXCEL_ERROR = unchecked((int)0x800A0000);

        public ADXXLLModule()
        {
            CurrentInstance = this;
        }

        public static ADXXLLModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }
        public bool LoadAtStartup { get; set; }
        public object HostApplication { get; private set; }

        /// <summary>Raised for an alert Excel is about to show while the XLL loads; the stand-in
        /// shows none.</summary>
        public event ADXBeforeDisplayAlerts_EventHandler OnBeforeDisplayAlerts;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>Registration with regasm: the stand-in host loads XLL modules through
        /// RegisterXLL, so there is nothing to record.</summary>
        public static void RegisterXLLInternal(Type t) { }

        public static void UnregisterXLLInternal(Type t) { }

        /// <summary>Opens the XLL for Excel: creates the add-in's XLL modules and registers
        /// their described functions. False when there are none.</summary>
        internal static bool Load(_Application app, string fileName)
        {
            if (ADXAddinModule.CurrentInstance == null) return false;
            bool loaded = false;
            foreach (Type type in ADXAddinModule.CurrentInstance.GetType().Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(ADXXLLModule)) && !t.IsAbstract))
            {
                ADXXLLModule module = (ADXXLLModule)Activator.CreateInstance(type);
                module.HostApplication = app;
                MethodInfo[] methods = type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).ToArray();
                foreach (ADXExcelFunctionDescriptor function in module.GetContainer().Components.OfType<ADXExcelFunctionDescriptor>())
                {
                    MethodInfo method = methods.FirstOrDefault(m => m.Name.Equals(function.FunctionName, StringComparison.OrdinalIgnoreCase));
                    if (method != null)
                    {
                        Func<object[], object> invoke = Invoker(method);
                        app.RegisterFunction(function.FunctionName, args => Call(method, invoke, args));
                        loaded = true;
                    }
                }
            }
            return loaded;
        }

        /// <summary>Excel's values in, as the method's parameters take them (a string parameter
        /// given an error gives that error back), and the result out as Excel takes it.</summary>
        private static object Call(MethodInfo method, Func<object[], object> invoke, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object arg = i < args.Length ? args[i] : Type.Missing;
                if (arg is int) arg = (ADXExcelError)((int)arg & 0xFFFF);
                if (parameters[i].ParameterType == typeof(string))
                {
                    if (arg is ADXExcelError) return ToExcel(arg);
                    arg = arg == Type.Missing ? null
                        : arg is bool ? ((bool)arg ? "TRUE" : "FALSE") : Convert.ToString(arg, CultureInfo.CurrentCulture);
                }
                values[i] = arg;
            }
            try
            {
                return ToExcel(invoke(values));
            }
            catch (Exception)
            {
                return ToExcel(ADXExcelError.xlErrorValue);
            }
        }

        /// <summary>A direct call of the method (reflection's Invoke won't pass Missing to a
        /// parameter that has no default).</summary>
        private static Func<object[], object> Invoker(MethodInfo method)
        {
            ParameterExpression args = Expression.Parameter(typeof(object[]));
            return Expression.Lambda<Func<object[], object>>(Expression.Convert(Expression.Call(method,
                method.GetParameters().Select((p, i) => Expression.Convert(Expression.ArrayIndex(args, Expression.Constant(i)), p.ParameterType))),
                typeof(object)), args).Compile();
        }

        private static object ToExcel(object result)
        {
            if (result == null) result = ADXExcelError.xlErrorNA;
            if (result is ADXExcelError) return EXCEL_ERROR | (int)result;
            if (result is DateTime) return ((DateTime)result).ToOADate();
            if (result is string || result is bool || result is double) return result;
            return result is IConvertible ? Convert.ToDouble(result, CultureInfo.InvariantCulture) : result.ToString();
        }
    }
}
