using System;
using System.Reflection;
using Audiogram100;
using Audiogram200;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// The audiogram session of an action's public data in the format 200 layout, decoded with the
    /// parser of the data's own format: a format 100 session is carried over field by field (the
    /// enum values of both formats agree); what format 100 hasn't got (threshold audiograms 6-17,
    /// the notes, the averages, the newer measuring conditions) stays empty (null or zero), not the
    /// test values the format 200 constructors fill in.
    /// </summary>
    public class TAudioSession200 : Audiogram200.TAudioSession200
    {
        private const int AUDIOGRAM_DATA_TYPE_CODE = 1;

        public static TAudioSession200 Create(int code, int format, byte[] data)
        {
            if (code != AUDIOGRAM_DATA_TYPE_CODE)
            {
                throw new ArgumentException("No audiogram data type: " + code, "code");
            }

            TAudioSession200 session = new TAudioSession200();
            if (format >= 100 && format < 200)
            {
                // The format 100 parser also reads a format 200 blob without complaint, so the
                // format alone decides which parser runs.
                CopyFields(ParseAudiogramActionData100.ParseData(data), session);
                session.extensiondata = null;
            }
            else if (format >= 200 && format < 300)
            {
                CopyFields(ParseAudiogramActionData200.ParseData(data), session);
            }
            else
            {
                throw new NotSupportedException("Audiogram data format " + format + " is not supported");
            }
            return session;
        }

        private static void CopyFields(object source, object target)
        {
            foreach (FieldInfo targetField in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo sourceField = source.GetType().GetField(targetField.Name, BindingFlags.Public | BindingFlags.Instance);
                object value = sourceField == null ? null : sourceField.GetValue(source);
                Type type = targetField.FieldType;
                if (value == null || type.IsAssignableFrom(sourceField.FieldType))
                {
                    targetField.SetValue(target, value);
                }
                else if (type.IsEnum)
                {
                    targetField.SetValue(target, Enum.ToObject(type, Convert.ToInt64(value)));
                }
                else if (type.IsArray)
                {
                    Array from = (Array)value;
                    Array to = (Array)targetField.GetValue(target);
                    for (int index = 0; index < to.Length; index++)
                    {
                        if (index < from.Length)
                        {
                            CopyFields(from.GetValue(index), to.GetValue(index));
                        }
                        else
                        {
                            to.SetValue(null, index);
                        }
                    }
                }
                else
                {
                    CopyFields(value, targetField.GetValue(target));
                }
            }
        }
    }
}
