// Stand-in for the business server, which is not in the files: its patient commands. Patients, their
// sessions and actions (public and private data, references between actions), comments, identifications,
// module setup data, patient data and categories are kept in the server's store and stored, found,
// counted, sorted and paged in memory. Records go in and out as copies, as they would over the wire.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        /// <summary>Data kept for a patient by data type (1: the patient's picture).</summary>
        public readonly List<Noah4PatientData> PatientData = new List<Noah4PatientData>();

        partial void AddPatientCommands()
        {
            Add(Noah4SystemCommandEnum.GetDatabaseProperties, data => new Dictionary<string, object>());

            Add(Noah4SystemCommandEnum.GetPatientsCount, data => FindPatients(data as Noah4GetPatients ?? new Noah4GetPatients()).Count());
            Add(Noah4SystemCommandEnum.GetPatients, data => GetPatients((Noah4GetPatients)data));
            Add(Noah4SystemCommandEnum.GetPatient, data => CopyOf(Patients.FirstOrDefault(p => p.ID == (int)data)));
            Add(Noah4SystemCommandEnum.PutPatient, data => PutPatient((Noah4Patient)data));
            Add(Noah4SystemCommandEnum.DeletePatient, data => DeletePatient((int)data));
            Add(Noah4SystemCommandEnum.CheckDuplicatePatient, data =>
            {
                Noah4Patient name = (Noah4Patient)data;
                return Patients.Any(p => SameText(p.FirstName, name.FirstName) && SameText(p.LastName, name.LastName));
            });

            Add(Noah4SystemCommandEnum.GetPatientComment, data =>
            {
                Noah4PatientComment wanted = (Noah4PatientComment)data;
                return CopyOf(Comments.FirstOrDefault(c => c.PatientID == wanted.PatientID && c.Format == wanted.Format));
            });
            Add(Noah4SystemCommandEnum.GetPatientComments, data => Comments.Where(c => c.PatientID == (int)data).Select(c => CopyOf(c)).ToArray());
            Add(Noah4SystemCommandEnum.PutPatientComment, data =>
            {
                Noah4PatientComment comment = (Noah4PatientComment)data;
                return Put(Comments, comment, c => c.PatientID == comment.PatientID && c.Format == comment.Format);
            });

            Add(Noah4SystemCommandEnum.GetPatientData, data =>
            {
                Noah4PatientData wanted = (Noah4PatientData)data;
                return CopyOf(PatientData.FirstOrDefault(d => d.PatientID == wanted.PatientID && d.DataType == wanted.DataType));
            });
            Add(Noah4SystemCommandEnum.PutPatientData, data =>
            {
                Noah4PatientData patientData = (Noah4PatientData)data;
                return Put(PatientData, patientData, d => d.PatientID == patientData.PatientID && d.DataType == patientData.DataType);
            });

            Add(Noah4SystemCommandEnum.GetPatientIdentifications, data => Identifications.Where(i => i.PatientID == (int)data).Select(i => CopyOf(i)).ToArray());
            Add(Noah4SystemCommandEnum.PutPatientIdentification, data =>
            {
                Noah4PatientIdentification identification = (Noah4PatientIdentification)data;
                return Put(Identifications, identification, i => i.PatientID == identification.PatientID && i.ManufactureID == identification.ManufactureID);
            });

            Add(Noah4SystemCommandEnum.GetPatientModuleSetupData, data => ModuleSetupData.Where(m => m.PatientID == (int)data).Select(m => CopyOf(m)).ToArray());
            Add(Noah4SystemCommandEnum.PutPatientModuleSetupData, data =>
            {
                Noah4PatientModuleSetupData setupData = (Noah4PatientModuleSetupData)data;
                return Put(ModuleSetupData, setupData, m => m.PatientID == setupData.PatientID && m.ModuleID == setupData.ModuleID);
            });

            Add(Noah4SystemCommandEnum.GetPutNoah4Session, data => GetPutSession((Noah4Session)data));
            Add(Noah4SystemCommandEnum.GetNoah4SessionsForPatient, data => Sessions.Where(s => s.PatientID == (int)data).OrderBy(s => s.CreateDate).Select(s => CopyOf(s)).ToArray());
            Add(Noah4SystemCommandEnum.GetNoah4ActionsForSession, data => Actions.Where(a => a.SessionID == (int)data).OrderBy(a => a.ID).Select(a => CopyOf(a)).ToArray());
            Add(Noah4SystemCommandEnum.GetActionsForPatient, data => GetActionsForPatient((Noah4PatientActions)data));
            Add(Noah4SystemCommandEnum.PutNoah4Action, data => PutAction((Noah4Action)data));
            Add(Noah4SystemCommandEnum.GetActionRefsForAction, data =>
            {
                Noah4ActionRefs refs = ActionRefs.FirstOrDefault(r => r.ActionID == (int)data);
                return refs == null || refs.ActionRefs == null ? new int[0] : refs.ActionRefs.ToArray();
            });
            Add(Noah4SystemCommandEnum.PutActionRefsForAction, data =>
            {
                Noah4ActionRefs refs = (Noah4ActionRefs)data;
                return Put(ActionRefs, refs, r => r.ActionID == refs.ActionID);
            });

            Add(Noah4SystemCommandEnum.GetCategories, data => Categories.OrderBy(c => c.Order).Select(c => CopyOf(c)).ToArray());
            Add(Noah4SystemCommandEnum.GetCategoryByID, data => CopyOf(Categories.FirstOrDefault(c => c.id == (int)data)));
            Add(Noah4SystemCommandEnum.PutCategory, data => PutCategory((Noah4Category)data));
            Add(Noah4SystemCommandEnum.GetCategoryReferenceBypatientId, data => CategoryReferences.Where(r => r.PatientId == (int)data).Select(r => CopyOf(r)).ToArray());
            Add(Noah4SystemCommandEnum.PutCategoryRefeence, data =>
            {
                Noah4CategoryReference reference = (Noah4CategoryReference)data;
                return Put(CategoryReferences, reference, r => r.PatientId == reference.PatientId && r.CategoryId == reference.CategoryId);
            });
            Add(Noah4SystemCommandEnum.DeleteCategoryReference, data =>
            {
                Noah4CategoryReference reference = (Noah4CategoryReference)data;
                return CategoryReferences.RemoveAll(r => r.PatientId == reference.PatientId && r.CategoryId == reference.CategoryId);
            });

            Add(Noah4SystemCommandEnum.SendNotificationToAll, data =>
            {
                Noah4Notification notification = (Noah4Notification)data;
                log4net.log.InfoFormat("Notification {0} sent to all clients (patient {1})", notification.NotificationType, notification.PatientID);
                BusinessAPI.RaiseEvent(new BusinessAPIEventArg(BusinessAPI.NOAHEventType.GPDP_SENDEVENT) { PatientId = notification.PatientID, CustomEventData = notification });
                return null;
            });
        }

        /// <summary>The patients that match the search text (in one column, or in any) and the wanted ids.</summary>
        private IEnumerable<Noah4Patient> FindPatients(Noah4GetPatients query)
        {
            IEnumerable<Noah4Patient> found = Patients;
            if (query.InIDs != null && query.InIDs.Length > 0)
            {
                found = found.Where(p => query.InIDs.Contains(p.ID));
            }
            SearchColumn search = query.Search;
            if (search != null && !String.IsNullOrEmpty(search.SearchString))
            {
                FieldInfo[] columns = typeof(Noah4Patient).GetFields().Where(f => String.IsNullOrEmpty(search.Column) || f.Name == search.Column).ToArray();
                found = found.Where(p => columns.Any(f => Convert.ToString(f.GetValue(p)).StartsWith(search.SearchString, StringComparison.CurrentCultureIgnoreCase)));
            }
            return found;
        }

        /// <summary>
        /// One page of the found patients, sorted by the sort columns (or by most recent action first) and then by id.
        /// Pages count from 1 (0 is the first page too); a page size of 0 returns all.
        /// </summary>
        private Noah4Patient[] GetPatients(Noah4GetPatients query)
        {
            IEnumerable<Noah4Patient> found = FindPatients(query).OrderBy(p => p.ID);
            if (query.SortByRecentActionActivity)
            {
                found = found.OrderByDescending(p => LastActionDate(p.ID, query.UserID));
            }
            else if (query.SortColumns != null)
            {
                foreach (SortColumn column in query.SortColumns.Reverse())
                {
                    FieldInfo field = typeof(Noah4Patient).GetField(column.Column ?? "");
                    if (field != null)
                    {
                        found = column.SortDesc ? found.OrderByDescending(p => field.GetValue(p), Comparer<object>.Default) : found.OrderBy(p => field.GetValue(p), Comparer<object>.Default);
                    }
                }
            }
            if (query.PageSize > 0)
            {
                found = found.Skip(Math.Max(query.Page - 1, 0) * query.PageSize).Take(query.PageSize);
            }
            return found.Select(p => CopyOf(p)).ToArray();
        }

        private DateTime LastActionDate(int patientID, int userID)
        {
            return (from s in Sessions
                    where s.PatientID == patientID
                    join a in Actions on s.ID equals a.SessionID
                    where userID == 0 || a.UserID == userID
                    select a.CreateDate).DefaultIfEmpty(DateTime.MinValue).Max();
        }

        /// <summary>Stores a new patient (given a new id and, when it has none, today's create date) or replaces one; returns its id.</summary>
        private object PutPatient(Noah4Patient patient)
        {
            Noah4Patient stored = CopyOf(patient);
            int index = Patients.FindIndex(p => p.ID == patient.ID);
            if (index < 0)
            {
                stored.ID = NextId();
                if (stored.CreateDate == DateTime.MinValue)
                {
                    stored.CreateDate = DateTime.Now;
                }
                Patients.Add(stored);
            }
            else
            {
                Patients[index] = stored;
            }
            return stored.ID;
        }

        /// <summary>Deletes a patient with all that is kept for it.</summary>
        private object DeletePatient(int patientID)
        {
            int[] sessions = Sessions.Where(s => s.PatientID == patientID).Select(s => s.ID).ToArray();
            int[] actions = Actions.Where(a => sessions.Contains(a.SessionID)).Select(a => a.ID).ToArray();
            ActionRefs.RemoveAll(r => actions.Contains(r.ActionID));
            Actions.RemoveAll(a => actions.Contains(a.ID));
            Sessions.RemoveAll(s => s.PatientID == patientID);
            Comments.RemoveAll(c => c.PatientID == patientID);
            Identifications.RemoveAll(i => i.PatientID == patientID);
            ModuleSetupData.RemoveAll(m => m.PatientID == patientID);
            PatientData.RemoveAll(d => d.PatientID == patientID);
            CategoryReferences.RemoveAll(r => r.PatientId == patientID);
            Patients.RemoveAll(p => p.ID == patientID);
            return null;
        }

        /// <summary>The patient's session of that day; a new one when there is none.</summary>
        private Noah4Session GetPutSession(Noah4Session session)
        {
            Noah4Session stored = Sessions.FirstOrDefault(s => s.PatientID == session.PatientID && s.CreateDate.Date == session.CreateDate.Date);
            if (stored == null)
            {
                stored = new Noah4Session { ID = NextId(), PatientID = session.PatientID, CreateDate = session.CreateDate };
                Sessions.Add(stored);
            }
            return CopyOf(stored);
        }

        /// <summary>Stores a new action (with a new id) or replaces one; returns the stored action.</summary>
        private Noah4Action PutAction(Noah4Action action)
        {
            Noah4Action stored = CopyOf(action);
            int index = Actions.FindIndex(a => a.ID == action.ID);
            if (index < 0)
            {
                stored.ID = NextId();
                Actions.Add(stored);
            }
            else
            {
                Actions[index] = stored;
            }
            return CopyOf(stored);
        }

        /// <summary>The patient's actions of the data types listed as "(1,129)"; all of them when no list is given.</summary>
        private Noah4SystemCommand GetActionsForPatient(Noah4PatientActions query)
        {
            short[] dataTypes = query.DataTypes == null ? null : query.DataTypes.Trim('(', ')', ' ').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(short.Parse).ToArray();
            Noah4Action[] actions = (from s in Sessions
                                     where s.PatientID == query.PatientID
                                     join a in Actions on s.ID equals a.SessionID
                                     where dataTypes == null || dataTypes.Contains(a.DataTypeCode)
                                     orderby a.CreateDate
                                     select CopyOf(a)).ToArray();
            return new Noah4SystemCommand
            {
                Command = Noah4SystemCommandEnum.GetActionsForPatient,
                Data = new Noah4PatientActions { PatientID = query.PatientID, DataTypes = query.DataTypes, Actions = actions }
            };
        }

        /// <summary>Stores a new category and returns its new id, or 0 when one of that name is there; replaces one by its id.</summary>
        private object PutCategory(Noah4Category category)
        {
            int index = Categories.FindIndex(c => c.id == category.id);
            if (index >= 0)
            {
                Categories[index] = CopyOf(category);
                return category.id;
            }
            if (Categories.Any(c => c.Name == category.Name))
            {
                return 0;
            }
            Noah4Category stored = CopyOf(category);
            stored.id = NextId();
            Categories.Add(stored);
            return stored.id;
        }

        /// <summary>Puts a record in place of the ones with the same key.</summary>
        private static object Put<T>(List<T> list, T record, Predicate<T> sameKey) where T : class, new()
        {
            list.RemoveAll(sameKey);
            list.Add(CopyOf(record));
            return null;
        }

        private static bool SameText(string a, string b)
        {
            return String.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// A copy of the record's public fields and properties, its arrays (the blobs) copied too, as a reply
        /// or request crossing the wire would be: client and store never share one; null stays null.
        /// </summary>
        private static T CopyOf<T>(T record) where T : class, new()
        {
            if (record == null)
            {
                return null;
            }
            T copy = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                object value = field.GetValue(record);
                field.SetValue(copy, value is Array ? ((Array)value).Clone() : value);
            }
            foreach (PropertyInfo property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(copy, property.GetValue(record, null), null);
            }
            return copy;
        }
    }
}
