namespace Apps.UIHelper.Extern
{
    /// <summary>
    /// Event whose argument carries one object.
    /// </summary>
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
}
