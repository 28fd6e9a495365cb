namespace Sollavo.TalvelixComAddin.Wrappers
{
    using System;
    using AddinExpress.MSO;
    using Excel = Microsoft.Office.Interop.Excel;

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class XLLModule : AddinExpress.MSO.ADXXLLModule
    {
        private ADXExcelFunctionCategory adxExcelFunctionCategory1;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor1;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor1;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor2;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor3;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor4;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor5;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor2;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor3;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor4;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor5;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor6;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor6;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor7;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor8;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor9;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor10;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor11;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor7;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor12;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor13;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor14;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor15;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor16;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor8;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor17;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor18;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor19;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor20;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor21;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor9;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor22;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor23;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor24;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor25;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor26;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor10;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor27;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor28;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor29;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor30;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor31;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor11;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor32;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor33;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor34;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor12;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor35;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor36;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor37;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor13;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor38;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor39;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor40;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor41;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor42;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor43;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor14;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor44;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor45;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor15;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor46;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor47;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor16;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor48;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor49;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor17;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor50;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor51;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor52;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor53;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor54;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor18;
        private ADXExcelFunctionDescriptor adxExcelFunctionDescriptor19;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor55;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor56;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor57;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor58;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor59;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor60;
        private ADXExcelParameterDescriptor adxExcelParameterDescriptor61;
        private System.ComponentModel.IContainer components;

        public XLLModule()
            : base()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxExcelFunctionCategory1 = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
            this.adxExcelFunctionDescriptor7 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor8 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor9 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor10 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor11 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor12 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor43 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor1 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor1 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor2 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor3 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor4 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor5 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor6 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor7 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor13 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor14 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor15 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor16 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor8 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor17 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor18 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor19 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor20 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor21 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor9 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor22 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor23 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor24 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor25 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor26 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor10 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor27 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor28 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor29 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor30 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor31 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor11 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor32 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor33 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor34 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor12 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor35 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor36 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor37 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor55 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor56 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor5 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor6 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor2 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelFunctionDescriptor3 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelFunctionDescriptor4 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelFunctionDescriptor13 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor38 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor39 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor40 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor41 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor42 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor14 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor44 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor45 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor15 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor46 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor47 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor16 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor48 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor49 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor17 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor50 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor51 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor52 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor53 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor54 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionDescriptor18 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelFunctionDescriptor19 = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.adxExcelParameterDescriptor57 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor58 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor59 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor60 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelParameterDescriptor61 = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.adxExcelFunctionCategory1.CategoryName = "GARRALIN Caldera Toolkit";
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor7);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor1);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor6);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor8);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor9);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor10);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor11);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor12);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor5);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor2);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor3);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor4);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor13);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor14);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor15);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor16);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor17);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor18);
            this.adxExcelFunctionCategory1.FunctionDescriptors.Add(this.adxExcelFunctionDescriptor19);
            this.adxExcelFunctionDescriptor7.Description = "Returns information from the GARRALIN Caldera database.";
            this.adxExcelFunctionDescriptor7.FunctionName = "dx";
            this.adxExcelFunctionDescriptor7.IsHidden = true;
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor8);
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor9);
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor10);
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor11);
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor12);
            this.adxExcelFunctionDescriptor7.ParameterDescriptors.Add(this.adxExcelParameterDescriptor43);
            this.adxExcelParameterDescriptor8.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.";
            this.adxExcelParameterDescriptor8.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor9.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor9.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor10.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor10.ParameterName = "date";
            this.adxExcelParameterDescriptor11.Description = "is an optional modifier value, which can applied to certain fields.";
            this.adxExcelParameterDescriptor11.ParameterName = "modifier";
            this.adxExcelParameterDescriptor12.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor12.ParameterName = "filter";
            this.adxExcelFunctionDescriptor1.Description = "Returns instrument information at a Securities Finance group level.";
            this.adxExcelFunctionDescriptor1.FunctionName = "dxg";
            this.adxExcelFunctionDescriptor1.ParameterDescriptors.Add(this.adxExcelParameterDescriptor1);
            this.adxExcelFunctionDescriptor1.ParameterDescriptors.Add(this.adxExcelParameterDescriptor2);
            this.adxExcelFunctionDescriptor1.ParameterDescriptors.Add(this.adxExcelParameterDescriptor3);
            this.adxExcelFunctionDescriptor1.ParameterDescriptors.Add(this.adxExcelParameterDescriptor4);
            this.adxExcelFunctionDescriptor1.ParameterDescriptors.Add(this.adxExcelParameterDescriptor5);
            this.adxExcelParameterDescriptor1.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.\")";
            this.adxExcelParameterDescriptor1.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor2.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor2.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor3.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor3.ParameterName = "date";
            this.adxExcelParameterDescriptor4.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor4.ParameterName = "modifier";
            this.adxExcelParameterDescriptor5.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor5.ParameterName = "filter";
            this.adxExcelFunctionDescriptor6.FunctionName = "dxsf";
            this.adxExcelFunctionDescriptor6.IsHidden = true;
            this.adxExcelFunctionDescriptor6.ParameterDescriptors.Add(this.adxExcelParameterDescriptor7);
            this.adxExcelFunctionDescriptor6.ParameterDescriptors.Add(this.adxExcelParameterDescriptor13);
            this.adxExcelFunctionDescriptor6.ParameterDescriptors.Add(this.adxExcelParameterDescriptor14);
            this.adxExcelFunctionDescriptor6.ParameterDescriptors.Add(this.adxExcelParameterDescriptor15);
            this.adxExcelFunctionDescriptor6.ParameterDescriptors.Add(this.adxExcelParameterDescriptor16);
            this.adxExcelParameterDescriptor7.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.\")";
            this.adxExcelParameterDescriptor7.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor13.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor13.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor14.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor14.ParameterName = "date";
            this.adxExcelParameterDescriptor15.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor15.ParameterName = "modifier";
            this.adxExcelParameterDescriptor16.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor16.ParameterName = "filter";
            this.adxExcelFunctionDescriptor8.Description = "Returns instrument information at an Investment Management group level.";
            this.adxExcelFunctionDescriptor8.FunctionName = "dxim";
            this.adxExcelFunctionDescriptor8.ParameterDescriptors.Add(this.adxExcelParameterDescriptor17);
            this.adxExcelFunctionDescriptor8.ParameterDescriptors.Add(this.adxExcelParameterDescriptor18);
            this.adxExcelFunctionDescriptor8.ParameterDescriptors.Add(this.adxExcelParameterDescriptor19);
            this.adxExcelFunctionDescriptor8.ParameterDescriptors.Add(this.adxExcelParameterDescriptor20);
            this.adxExcelFunctionDescriptor8.ParameterDescriptors.Add(this.adxExcelParameterDescriptor21);
            this.adxExcelParameterDescriptor17.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.\")";
            this.adxExcelParameterDescriptor17.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor18.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor18.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor19.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor19.ParameterName = "date";
            this.adxExcelParameterDescriptor20.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor20.ParameterName = "modifier";
            this.adxExcelParameterDescriptor21.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor21.ParameterName = "filter";
            this.adxExcelFunctionDescriptor9.Description = "Returns information at a client level.";
            this.adxExcelFunctionDescriptor9.FunctionName = "dxc";
            this.adxExcelFunctionDescriptor9.ParameterDescriptors.Add(this.adxExcelParameterDescriptor22);
            this.adxExcelFunctionDescriptor9.ParameterDescriptors.Add(this.adxExcelParameterDescriptor23);
            this.adxExcelFunctionDescriptor9.ParameterDescriptors.Add(this.adxExcelParameterDescriptor24);
            this.adxExcelFunctionDescriptor9.ParameterDescriptors.Add(this.adxExcelParameterDescriptor25);
            this.adxExcelFunctionDescriptor9.ParameterDescriptors.Add(this.adxExcelParameterDescriptor26);
            this.adxExcelParameterDescriptor22.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.\")";
            this.adxExcelParameterDescriptor22.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor23.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor23.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor24.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor24.ParameterName = "date";
            this.adxExcelParameterDescriptor25.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor25.ParameterName = "modifier";
            this.adxExcelParameterDescriptor26.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor26.ParameterName = "filter";
            this.adxExcelFunctionDescriptor10.Description = "Returns client variance information.";
            this.adxExcelFunctionDescriptor10.FunctionName = "dxcv";
            this.adxExcelFunctionDescriptor10.ParameterDescriptors.Add(this.adxExcelParameterDescriptor27);
            this.adxExcelFunctionDescriptor10.ParameterDescriptors.Add(this.adxExcelParameterDescriptor28);
            this.adxExcelFunctionDescriptor10.ParameterDescriptors.Add(this.adxExcelParameterDescriptor29);
            this.adxExcelFunctionDescriptor10.ParameterDescriptors.Add(this.adxExcelParameterDescriptor30);
            this.adxExcelFunctionDescriptor10.ParameterDescriptors.Add(this.adxExcelParameterDescriptor31);
            this.adxExcelParameterDescriptor27.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.\")";
            this.adxExcelParameterDescriptor27.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor28.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor28.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor29.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor29.ParameterName = "date";
            this.adxExcelParameterDescriptor30.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor30.ParameterName = "modifier";
            this.adxExcelParameterDescriptor31.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor31.ParameterName = "filter";
            this.adxExcelFunctionDescriptor11.Description = "Returns information about exchange rates.";
            this.adxExcelFunctionDescriptor11.FunctionName = "dxx";
            this.adxExcelFunctionDescriptor11.ParameterDescriptors.Add(this.adxExcelParameterDescriptor32);
            this.adxExcelFunctionDescriptor11.ParameterDescriptors.Add(this.adxExcelParameterDescriptor33);
            this.adxExcelFunctionDescriptor11.ParameterDescriptors.Add(this.adxExcelParameterDescriptor34);
            this.adxExcelParameterDescriptor32.Description = "is the ISO value of the currency.";
            this.adxExcelParameterDescriptor32.ParameterName = "currencyIso";
            this.adxExcelParameterDescriptor33.Description = "is an optional field name.  If omitted, this will default to ExchangeRate (this i" +
                "s the only field currently supported).";
            this.adxExcelParameterDescriptor33.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor34.Description = "is an optional date on which to retrieve the exchange rate information.  If omitt" +
                "ed, this will default to the latest available date.";
            this.adxExcelParameterDescriptor34.ParameterName = "date";
            this.adxExcelFunctionDescriptor12.Description = "Returns information about public data.";
            this.adxExcelFunctionDescriptor12.FunctionName = "dxp";
            this.adxExcelFunctionDescriptor12.ParameterDescriptors.Add(this.adxExcelParameterDescriptor35);
            this.adxExcelFunctionDescriptor12.ParameterDescriptors.Add(this.adxExcelParameterDescriptor36);
            this.adxExcelFunctionDescriptor12.ParameterDescriptors.Add(this.adxExcelParameterDescriptor37);
            this.adxExcelFunctionDescriptor12.ParameterDescriptors.Add(this.adxExcelParameterDescriptor55);
            this.adxExcelFunctionDescriptor12.ParameterDescriptors.Add(this.adxExcelParameterDescriptor56);
            this.adxExcelParameterDescriptor35.Description = "is a value which identifies an item of public data.";
            this.adxExcelParameterDescriptor35.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor36.Description = "is the name of a field.";
            this.adxExcelParameterDescriptor36.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor37.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor37.ParameterName = "date";
            this.adxExcelParameterDescriptor55.Description = "is an optional modifier value, which can be applied to certain fields.";
            this.adxExcelParameterDescriptor55.ParameterName = "modifier";
            this.adxExcelParameterDescriptor56.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor56.ParameterName = "filter";
            this.adxExcelFunctionDescriptor5.Description = "Returns information about the current session.";
            this.adxExcelFunctionDescriptor5.FunctionName = "dxsi";
            this.adxExcelFunctionDescriptor5.IsHidden = true;
            this.adxExcelFunctionDescriptor5.ParameterDescriptors.Add(this.adxExcelParameterDescriptor6);
            this.adxExcelParameterDescriptor6.Description = "is the session information you require.  Valid values are: UserName, ServerUrl, " +
                "SessionStart, ClientVersion and ServerVersion";
            this.adxExcelParameterDescriptor6.ParameterName = "value";
            this.adxExcelFunctionDescriptor2.Description = "Logs you in to the GARRALIN Caldera Toolkit.";
            this.adxExcelFunctionDescriptor2.FunctionName = "dxlogin";
            this.adxExcelFunctionDescriptor3.Description = "Logs you out from the GARRALIN Caldera Toolkit.";
            this.adxExcelFunctionDescriptor3.FunctionName = "dxlogout";
            this.adxExcelFunctionDescriptor4.Description = "Refreshes all GARRALIN Caldera Toolkit data values.";
            this.adxExcelFunctionDescriptor4.FunctionName = "dxrefresh";
            this.adxExcelFunctionDescriptor4.IsHidden = true;
            this.adxExcelFunctionDescriptor13.Description = "Retrieves performance information for a specific account and its corresponding g" +
                "roup data";
            this.adxExcelFunctionDescriptor13.FunctionName = "dxap";
            this.adxExcelFunctionDescriptor13.ParameterDescriptors.Add(this.adxExcelParameterDescriptor38);
            this.adxExcelFunctionDescriptor13.ParameterDescriptors.Add(this.adxExcelParameterDescriptor39);
            this.adxExcelFunctionDescriptor13.ParameterDescriptors.Add(this.adxExcelParameterDescriptor40);
            this.adxExcelFunctionDescriptor13.ParameterDescriptors.Add(this.adxExcelParameterDescriptor41);
            this.adxExcelFunctionDescriptor13.ParameterDescriptors.Add(this.adxExcelParameterDescriptor42);
            this.adxExcelParameterDescriptor38.AcceptAsArray = false;
            this.adxExcelParameterDescriptor38.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor39.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor40.ParameterName = "date";
            this.adxExcelParameterDescriptor41.ParameterName = "modifier";
            this.adxExcelParameterDescriptor42.ParameterName = "filter";
            this.adxExcelFunctionDescriptor14.Description = "Returns a value you specify if a formula evaluates to an error; otherwise, retur" +
                "ns the result of the formula.";
            this.adxExcelFunctionDescriptor14.FunctionName = "dxIfError";
            this.adxExcelFunctionDescriptor14.ParameterDescriptors.Add(this.adxExcelParameterDescriptor44);
            this.adxExcelFunctionDescriptor14.ParameterDescriptors.Add(this.adxExcelParameterDescriptor45);
            this.adxExcelParameterDescriptor44.Description = "is the argument that is checked for an error";
            this.adxExcelParameterDescriptor44.ParameterName = "value";
            this.adxExcelParameterDescriptor45.Description = "is the value to return if the formula evaluates to an error";
            this.adxExcelParameterDescriptor45.ParameterName = "valueIfError";
            this.adxExcelFunctionDescriptor15.Description = "Returns a value you specify if a formula evaluates to a #DX: NO DATA# message; " +
                "otherwise, returns the result of the formula.";
            this.adxExcelFunctionDescriptor15.FunctionName = "dxIfNoData";
            this.adxExcelFunctionDescriptor15.ParameterDescriptors.Add(this.adxExcelParameterDescriptor46);
            this.adxExcelFunctionDescriptor15.ParameterDescriptors.Add(this.adxExcelParameterDescriptor47);
            this.adxExcelParameterDescriptor46.Description = "is the argument that is checked for a #DX: NO DATA# message";
            this.adxExcelParameterDescriptor46.ParameterName = "value";
            this.adxExcelParameterDescriptor47.Description = "is the value to return if the formula evaluates to a #DX: NO DATA# message";
            this.adxExcelParameterDescriptor47.ParameterName = "valueIfNoData";
            this.adxExcelFunctionDescriptor16.Description = "Returns a value you specify if a formula evaluates to any #DX message; otherwise" +
                ", returns the result of the formula.";
            this.adxExcelFunctionDescriptor16.FunctionName = "dxIfMessage";
            this.adxExcelFunctionDescriptor16.ParameterDescriptors.Add(this.adxExcelParameterDescriptor48);
            this.adxExcelFunctionDescriptor16.ParameterDescriptors.Add(this.adxExcelParameterDescriptor49);
            this.adxExcelParameterDescriptor48.Description = "is the argument that is checked for a text value";
            this.adxExcelParameterDescriptor48.ParameterName = "value";
            this.adxExcelParameterDescriptor49.Description = "is the value to return if the formula evaluates to a text value";
            this.adxExcelParameterDescriptor49.ParameterName = "valueIfMessage";
            this.adxExcelFunctionDescriptor17.Description = "Retrieves intraday transaction data";
            this.adxExcelFunctionDescriptor17.FunctionName = "dxi";
            this.adxExcelFunctionDescriptor17.ParameterDescriptors.Add(this.adxExcelParameterDescriptor50);
            this.adxExcelFunctionDescriptor17.ParameterDescriptors.Add(this.adxExcelParameterDescriptor51);
            this.adxExcelFunctionDescriptor17.ParameterDescriptors.Add(this.adxExcelParameterDescriptor52);
            this.adxExcelFunctionDescriptor17.ParameterDescriptors.Add(this.adxExcelParameterDescriptor53);
            this.adxExcelFunctionDescriptor17.ParameterDescriptors.Add(this.adxExcelParameterDescriptor54);
            this.adxExcelParameterDescriptor50.AcceptAsArray = false;
            this.adxExcelParameterDescriptor50.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor51.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor52.AcceptAsArray = false;
            this.adxExcelParameterDescriptor52.ParameterName = "date";
            this.adxExcelParameterDescriptor53.ParameterName = "modifier";
            this.adxExcelParameterDescriptor54.ParameterName = "filter";
            this.adxExcelFunctionDescriptor18.Description = "Retrieves pending transaction data";
            this.adxExcelFunctionDescriptor18.FunctionName = "dxpn";
            this.adxExcelFunctionDescriptor19.Description = "Retrieves field level data.";
            this.adxExcelFunctionDescriptor19.FunctionName = "dxd";
            this.adxExcelFunctionDescriptor19.ParameterDescriptors.Add(this.adxExcelParameterDescriptor57);
            this.adxExcelFunctionDescriptor19.ParameterDescriptors.Add(this.adxExcelParameterDescriptor58);
            this.adxExcelFunctionDescriptor19.ParameterDescriptors.Add(this.adxExcelParameterDescriptor59);
            this.adxExcelFunctionDescriptor19.ParameterDescriptors.Add(this.adxExcelParameterDescriptor60);
            this.adxExcelFunctionDescriptor19.ParameterDescriptors.Add(this.adxExcelParameterDescriptor61);
            this.adxExcelParameterDescriptor57.Description = "is a value which identifies a data item.  This can either be an instrument identi" +
                "fier (e.g. ISIN, CUSIP, TICKER etc), or a market name.";
            this.adxExcelParameterDescriptor57.ParameterName = "identifierValue";
            this.adxExcelParameterDescriptor58.Description = "is the full name of the field.";
            this.adxExcelParameterDescriptor58.ParameterName = "fieldName";
            this.adxExcelParameterDescriptor59.Description = "is an optional date on which to retrieve information.  If omitted, this will defa" +
                "ult to the latest available date.";
            this.adxExcelParameterDescriptor59.ParameterName = "date";
            this.adxExcelParameterDescriptor60.Description = "is an optional modifier value, which can applied to certain fields.";
            this.adxExcelParameterDescriptor60.ParameterName = "modifier";
            this.adxExcelParameterDescriptor61.Description = "is an optional filter value.";
            this.adxExcelParameterDescriptor61.ParameterName = "filter";
            this.AddinName = "TalvelixWrappers";
            this.LoadAtStartup = false;
            this.OnBeforeDisplayAlerts += new ADXBeforeDisplayAlerts_EventHandler(this.XLLModule_OnBeforeDisplayAlerts);
        }

        public override System.ComponentModel.IContainer GetContainer()
        {
            if (this.components == null)
                this.components = new System.ComponentModel.Container();
            return this.components;
        }

        [System.Runtime.InteropServices.ComRegisterFunction()]
        public static void RegisterXLL(System.Type t)
        {
            AddinExpress.MSO.ADXXLLModule.RegisterXLLInternal(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunction()]
        public static void UnregisterXLL(System.Type t)
        {
            AddinExpress.MSO.ADXXLLModule.UnregisterXLLInternal(t);
        }

        public Excel._Application ExcelApp
        {
            get
            {
                return this.HostApplication as Excel._Application;
            }
        }

        private void XLLModule_OnBeforeDisplayAlerts(object sender, ADXBeforeDisplayEventArgs e)
        {
            if (e.Text.IndexOf("excel running", StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                int maxAttempts = 3;
                int attempt = 1;
                bool allClosed = false;
                while (!allClosed && attempt <= maxAttempts)
                {
                    allClosed = true;
                    foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName("excel"))
                    {
                        try
                        {
                            // Only close instances that have no visible main window
                            bool kill = false;
                            try
                            {
                                if (process.MainWindowHandle.Equals(IntPtr.Zero))
                                {
                                    kill = true;
                                }
                                else
                                {
                                    allClosed = false;
                                }
                            }
                            catch
                            {
                                kill = true;
                            }

                            if (kill)
                            {
                                process.Kill();
                                process.WaitForExit();
                                process.Dispose();
                            }
                        }
                        catch
                        {
                            allClosed = false;
                        }
                    }

                    if (!allClosed && attempt != maxAttempts)
                    {
                        System.Threading.Thread.Sleep(5000);
                    }
                    attempt++;
                }

                if (allClosed)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
