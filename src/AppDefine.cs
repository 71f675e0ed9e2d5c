namespace RWK151Tool
{
    /// <summary>
    /// Form ids passed as plain ints to ApplicationData.
    /// </summary>
    class FormLocation
    {
        public const int FrmControlConfig = ApplicationData.FRM_CONTROLCONFIG;
        public const int FrmMeterConfig = ApplicationData.FRM_METERCONFIG;
    }

    /// <summary>
    /// Edits of a destination list (changeDestGrid).
    /// </summary>
    enum gridAction
    {
        addToLast = 1,
        addBeforeSelected = 2,
        addAfterSelected = 3,
        remove = 4
    }

    /// <summary>
    /// Value of Protocol.Inited once the start-up task has read the device.
    /// </summary>
    enum downloadType
    {
        hasDownloaded = 1
    }

    /// <summary>
    /// Columns of FrmBaseConfig's grid.
    /// </summary>
    enum columnIndex
    {
        num,
        name,
        nowValue,
        modifyValue,
        unit,
        minValue,
        maxValue,
        type
    }

    /// <summary>
    /// Protocol.CallTask values.
    /// </summary>
    enum taskType
    {
        noTask = 0,
        remoteControl = 1,
        measure = 2,
        startUp = 4,
        uploadPara,
        downloadPara,
        uploadSignal,
        downloadSignal,
        uploadMeter,
        downloadMeter,
        uploadControl,
        downloadControl
    }

    /// <summary>
    /// Protocol.TaskStep value that starts a task.
    /// </summary>
    enum taskStep
    {
        initialize = 1
    }

    /// <summary>
    /// Remote control commands; the breaker's come before cmdActiveExit.
    /// </summary>
    enum ControlType
    {
        cmdClose,
        cmdOpen,
        cmdActiveExit,
        cmdActive
    }
}
