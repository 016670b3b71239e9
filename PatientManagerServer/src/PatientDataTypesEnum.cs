namespace PatientManagerServer
{
    /// <summary>
    /// The kinds of data kept for a patient beside the patient's fields.
    /// </summary>
    public enum PatientDataTypesEnum
    {
        Picture = 1
    }
}
