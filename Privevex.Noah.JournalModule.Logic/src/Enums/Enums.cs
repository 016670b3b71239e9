namespace Privevex.Noah.JournalModule.Logic.Enums
{
    //
    // summary:
    //     تعریف حالت های مختلف پنجره مربوط به روزنامه
    public enum JournalWindowMode : byte
    {
        //
        // summary:
        //     حالت افزودن
        Add,
        //
        // summary:
        //     حالت افزودن و نمایش خودکار صفحه تایپ
        AddAndTyping,
        //
        // summary:
        //     حالت افزودن بر اساس یک روزنامه
        AddBasedOn,
        //
        // summary:
        //     حالت ویرایش روزنامه امروز
        TodayEdit,
        //
        // summary:
        //     حالت ویرایش روزنامه امروز و نمایش خودکار صفحه تایپ
        TodayEditAndTyping,
        //
        // summary:
        //     حالت ویرایش روزنامه های گذشته
        PastEdit,
        //
        // summary:
        //     حالت ویرایش روزنامه های گذشته و نمایش خودکار صفحه تایپ
        PastEditAndTyping,
        //
        // summary:
        //     نمایش روزنامه های گذشته قابل نمایش
        PastView,
        //
        // summary:
        //     نمایش روزنامه های موجود در بایگانی
        ArchiveView,
        Edit,
        AddNew,
        View,
        Normal,
        Select,
        Refresh,
        ReadOnly,
        None,
        Alert,
        Respond,
        Empty,
        NewChanged,
        EditChanged,
        CopyChanged,
        Browse,
        ModeChartApproving,
        ModeChartCancellingApproval,
        ModeChartApproved,
        ModeChartApprovable
    }

    //
    // summary:
    //     تعیین پارامتر مبنای مرتب سازی رکوردها در بانک اطلاعاتی
    public enum SortField : byte
    {
        //
        // summary:
        //     تاریخ روزنامه
        Date,
        //
        // summary:
        //     موضوع روزنامه
        Subject
    }
}
