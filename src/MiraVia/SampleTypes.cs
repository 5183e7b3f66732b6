using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace MiraVia
{
    /// <summary>Представляет коллекцию типов образца</summary>
    public class SampleTypes : INotifyPropertyChanged
    {
        /// <summary>
        /// Sole backing store: SampleTypesList returns this same instance, so items added through
        /// it or by XML deserialization land here and are seen by the indexer, Count and every
        /// lookup.
        /// </summary>
        private List<SampleType> TempSampleTypes = new List<SampleType>();

        /// <summary>Инициализирует новый экземпляр класса <see cref="SampleTypes"/></summary>
        public SampleTypes() { }

        private void AddNewSampleType(SampleType smt)
        {
            // Stores a fresh copy, not the caller's instance, so later changes the caller makes to
            // its own object do not reach the collection.
            SampleTypesList.Add(new SampleType
            {
                Colour = smt.Colour,
                Id = smt.Id,
                IdGlobal = smt.IdGlobal,
                InherentType = smt.InherentType,
                Name = smt.Name,
                PopulationNum = smt.PopulationNum
            });
        }

        /// <summary>Возвращает <see cref="SampleType"/>, имеющий указанный индекс</summary>
        /// <param name="index">Порядковый номер <see cref="SampleType"/> вколлекции</param>
        [System.Xml.Serialization.XmlIgnore]
        public SampleType this[int index] { get { return TempSampleTypes[index]; } }

        /// <summary>Возвращает число типов образца в коллекции</summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Count { get { return TempSampleTypes.Count; } }

        /// <summary>Обновляет тип образца</summary>
        /// <param name="newSampleType">экземпляр, с помощью которого обновить существующий тип образца</param>
        public void SetSampleType(SampleType newSampleType)
        {
            System.Diagnostics.Debug.Assert(newSampleType != null, "parameter Null");

            // The notification is raised after the match or add, so listeners reading the list in
            // the handler see the state after this update.

            int i = 0;
            while (i < TempSampleTypes.Count)
            {
                // Matching is by IdGlobal only; string equality is ordinal and case-sensitive, and
                // a null IdGlobal matches an entry whose IdGlobal is also null.
                if (TempSampleTypes[i].IdGlobal == newSampleType.IdGlobal)
                {
                    TempSampleTypes[i].Colour = newSampleType.Colour;
                    // The local Id is overwritten with the incoming value, so after this update
                    // the entry may no longer sit at position Id - 1 and lookups fall back to the
                    // linear scan.
                    TempSampleTypes[i].Id = newSampleType.Id;
                    TempSampleTypes[i].InherentType = newSampleType.InherentType;
                    TempSampleTypes[i].Name = newSampleType.Name;
                    TempSampleTypes[i].PopulationNum = newSampleType.PopulationNum;
                    // Only the first entry with this IdGlobal is updated; any later duplicates are
                    // left as they were.
                    OnPropertyChanged("SampleTypesList");
                    return;
                }
                i++;
            }

            // No entry has this IdGlobal, so a copy is appended at the end; the list is not
            // re-sorted, and Id uniqueness is not checked.
            AddNewSampleType(newSampleType);
            OnPropertyChanged("SampleTypesList");
        }

        /// <summary>Обновляет цвет образца</summary>
        /// <param name="typeId">Идентификатор <see cref="SampleType"/> в коллекции</param>
        /// <param name="colour">цвет</param>
        public void SetSampleColour(int typeId, Color colour)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            // Fast path assumes local ids are 1-based and stored in order, so id N sits at index N
            // - 1. Example: with three entries, id 2 is checked at index 1. The Count >= typeId
            // test keeps the index in range, and the Id comparison guards against gaps or
            // reordering.
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
            {
                // Changes the stored entry in place; the notification that follows names the whole
                // list, not the single field.
                TempSampleTypes[typeId - 1].Colour = colour;
                OnPropertyChanged("SampleTypesList");
                return;
            }
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                // Reached when the fast path misses, including for typeId 0, which never takes the
                // fast path. The first entry with a matching Id wins.
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId)
                    {
                        TempSampleTypes[i].Colour = colour;
                        OnPropertyChanged("SampleTypesList");
                        return;
                    }
                    i++;
                }
            }
            // An unknown id throws, unlike GetSampleTypeById, which returns null for the same
            // case.
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Обновляет имя-определение природы образца</summary>
        /// <param name="typeId">Идентификатор <see cref="SampleType"/> в коллекции</param>
        public void SetSampleInherentType(int typeId, InherentType inhType)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
            {
                TempSampleTypes[typeId - 1].InherentType = inhType;
                OnPropertyChanged("SampleTypesList");
                return;
            }
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId)
                    {
                        TempSampleTypes[i].InherentType = inhType;
                        OnPropertyChanged("SampleTypesList");
                        return;
                    }
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Обновляет имя типа образца</summary>
        /// <param name="typeId">Идентификатор <see cref="SampleType"/> в коллекции</param>
        public void SetSampleName(int typeId, string name)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(name), "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
            {
                TempSampleTypes[typeId - 1].Name = name;
                OnPropertyChanged("SampleTypesList");
                return;
            }
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId)
                    {
                        TempSampleTypes[i].Name = name;
                        OnPropertyChanged("SampleTypesList");
                        return;
                    }
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Обновляет мощность типа образца</summary>
        /// <param name="typeId">Идентификатор <see cref="SampleType"/> в коллекции</param>
        /// <param name="pop">Обновленное значение мощности типа образца</param>
        public void SetSamplePopulationNum(int typeId, int pop)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            System.Diagnostics.Debug.Assert(pop >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
            {
                TempSampleTypes[typeId - 1].PopulationNum = pop;
                OnPropertyChanged("SampleTypesList");
                return;
            }
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId)
                    {
                        TempSampleTypes[i].PopulationNum = pop;
                        OnPropertyChanged("SampleTypesList");
                        return;
                    }
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Возвращает цвет образца</summary>
        /// <param name="typeId">Локальный идентификатор типа образца</param>
        public Color GetSampleColour(int typeId)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            // Same index shortcut as in the setters; with ids 1, 2, 4 stored in order, id 4 fails
            // the check at index 3 because that index is out of range, and is found by the scan.
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
                return TempSampleTypes[typeId - 1].Colour;
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId) return TempSampleTypes[i].Colour;
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Проверяет наличие типа образца с переданным идентификтором</summary>
        public bool HasId(int id)
        {
            System.Diagnostics.Debug.Assert(id >= 0, "no fit type");
            int i = 0;
            while (i < TempSampleTypes.Count)
            {
                // Scans the whole list without the index shortcut, so id 0 is handled like any
                // other value.
                if (TempSampleTypes[i].Id == id) return true;
                i++;
            }
            return false;
        }

        /// <summary>Проверяет наличие типа образца с переданным Global Id</summary>
        public bool HasIdGlobal(string id)
        {
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(id), "no fit type");
            int i = 0;
            while (i < TempSampleTypes.Count)
            {
                // Compares with ordinal, case-sensitive string equality; the first match ends the
                // search.
                if (TempSampleTypes[i].IdGlobal == id) return true;
                i++;
            }
            return false;
        }

        /// <summary>Возвращает обновленное значение имени-определения природы образца</summary>
        /// <param name="typeId">Локальный идентификатор типа образца</param>
        public InherentType GetSampleInherentType(int typeId)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
                return TempSampleTypes[typeId - 1].InherentType;
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId) return TempSampleTypes[i].InherentType;
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Возвращает имя типа образца</summary>
        /// <param name="typeId">Локальный идентификатор типа образца</param>
        public string GetSampleName(int typeId)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
                return TempSampleTypes[typeId - 1].Name;
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId) return TempSampleTypes[i].Name;
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Возвращает обновленное значение мощности типа образца</summary>
        /// <param name="typeId">Локальный идентификатор типа образца</param>
        public int GetSamplePopulationNum(int typeId)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
                return TempSampleTypes[typeId - 1].PopulationNum;
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId) return TempSampleTypes[i].PopulationNum;
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        /// <summary>Список типов образцов</summary>
        [System.Xml.Serialization.XmlElement("SampleType")]
        public List<SampleType> SampleTypesList { get { return TempSampleTypes; } }

        /// <summary>
        /// Raised by SetSampleType and by each single-field setter. It is not raised by
        /// SortSampleTypes or by direct changes made through SampleTypesList.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the stored instance, not a copy, so the caller's changes to it bypass
        /// PropertyChanged.
        /// </summary>
        internal SampleType GetSampleTypeByTypeId(int typeId)
        {
            System.Diagnostics.Debug.Assert(typeId >= 0, "no fit type");
            if (typeId > 0 && TempSampleTypes.Count >= typeId && TempSampleTypes[typeId - 1].Id == typeId)
                return TempSampleTypes[typeId - 1];
            else
            {
                //поиск не оптимален, но в VALVAREL не так много типов, чтобы поиск замедлял отображение
                int i = 0;
                while (i < TempSampleTypes.Count)
                {
                    if (TempSampleTypes[i].Id == typeId) return TempSampleTypes[i];
                    i++;
                }
            }
            throw new ArgumentOutOfRangeException("parameter is not found");
        }

        private void OnPropertyChanged(string prop)
        {
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(prop), "no fit prop");
            // Checking for null avoids calling the event when no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>Сортирует коллекцию типов образцов по идентификаторам</summary>
        internal void SortSampleTypes()
        {
            // Sorts by local Id ascending so that id N tends to end up at index N - 1, which is
            // what the fast path in the lookups relies on. List.Sort is not stable, so entries
            // with equal Ids may swap places. No change notification is raised.
            SampleTypesList.Sort((smpl1, smpl2) =>
                                   {
                                       if (smpl1.Id > smpl2.Id) return 1;
                                       else if (smpl1.Id < smpl2.Id) return -1;
                                       return 0;
                                   });
        }

        /// <summary>Возвращает <see cref="SampleType"/> по его локальному идентификатору</summary>
        public SampleType GetSampleTypeById(int id)
        {
            System.Diagnostics.Debug.Assert(id >= 0, "no fit type");

            // Returns the first match or null; unlike GetSampleTypeByTypeId, an unknown id does
            // not throw.
            for (int i = 0; i < SampleTypesList.Count; i++)
                if (SampleTypesList[i].Id == id) return SampleTypesList[i];
            return null;
        }

        /// <summary>Возвращает <see cref="SampleType"/> по его глобальному идентификатору</summary>
        public SampleType GetSampleTypeByIdGlobal(string id)
        {
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(id), "no fit type");
            for (int i = 0; i < SampleTypesList.Count; i++)
                if (SampleTypesList[i].IdGlobal == id) return SampleTypesList[i];
            return null;
        }

        /// <summary>Возвращает ID типа образца с именем typeName, или 0</summary>
        /// <param name="typeName">имя типа образца</param>
        public int GetTypeIdByName(string typeName)
        {
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(typeName), "no fit type");
            // Name comparison is ordinal and case-sensitive, and the first match wins when names
            // repeat.
            for (int i = 0; i < SampleTypesList.Count; i++)
                if (SampleTypesList[i].Name == typeName) return SampleTypesList[i].Id;
            // 0 signals "not found". That is only unambiguous if no stored type has Id 0.
            return 0;
        }
    }
}
