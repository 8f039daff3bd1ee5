namespace MELSALIO.FXM.GeneratedDataModel.CetModificationNotification
{
    /// <summary>
    /// Process image of a CET modification notification, stored as XML
    /// </summary>
    public class ProcessImage
    {
    }
}
