// Stand-in for the host's object model (Obdatra Engineering Base is not rebuilt here): objects, attributes and
// associations held in memory; lookups search them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdatra.EngineeringBase.Client.Runtime
{
    /// <summary>
    /// An object of the engineering database.
    /// </summary>
    public class ObjectItem
    {
        private static readonly Dictionary<string, ObjectItem> s_objects = new Dictionary<string, ObjectItem>();

        public ObjectItem(ObjectKind kind)
        {
            Id = Guid.NewGuid().ToString();
            Kind = kind;
            Children = new ObjectCollection();
            Attributes = new AttributeCollection();
            SourceAssociations = new AssociationCollection(this);
            TargetAssociations = new AssociationCollection(this);
            PreferredMasters = new List<ObjectItem>();
            s_objects[Id] = this;
        }

        /// <summary>The object of an id, or null.</summary>
        internal static ObjectItem Find(string id)
        {
            ObjectItem item;
            s_objects.TryGetValue(id ?? "", out item);
            return item;
        }

        public string Id { get; private set; }

        public string Name
        {
            get { return Attributes.GetAttributeValue(AttributeId.Name) ?? ""; }
            set { Attributes.SetAttributeValue(AttributeId.Name, value); }
        }

        public string FullName { get; set; }
        public string Comment { get; set; }
        public ObjectKind Kind { get; set; }
        public ObjectType TypeId { get; set; }
        public string TypeName { get; set; }
        public Project Project { get; set; }
        public ObjectItem Parent { get; set; }
        public ObjectCollection Children { get; private set; }
        public AttributeCollection Attributes { get; private set; }
        public AssociationCollection SourceAssociations { get; private set; }
        public AssociationCollection TargetAssociations { get; private set; }
        public List<ObjectItem> PreferredMasters { get; private set; }
        public int Timestamp { get; private set; }
        public bool IsDeleted { get; private set; }

        public ObjectItem NewChild(ObjectKind kind)
        {
            ObjectItem child = kind == ObjectKind.Sheet ? new Sheet() : new ObjectItem(kind);
            child.Parent = this;
            child.Project = Project ?? this as Project;
            Children.Add(child);
            return child;
        }

        public void Store()
        {
            Timestamp++;
        }

        public void Refresh()
        {
        }

        public void Delete(bool withChildren = true)
        {
            IsDeleted = true;
            if (Parent != null) Parent.Children.Remove(this);
        }

        public void MoveTo(ObjectItem newParent)
        {
            if (Parent != null) Parent.Children.Remove(this);
            Parent = newParent;
            newParent.Children.Add(this);
        }

        /// <summary>Copies the object (its attributes, with recursive its children) under the target.</summary>
        public ObjectItem CopyTo(ObjectItem target, bool recursive = false)
        {
            ObjectItem copy = target.NewChild(Kind);
            copy.FullName = FullName;
            copy.Comment = Comment;
            copy.TypeId = TypeId;
            copy.TypeName = TypeName;
            foreach (AttributeItem attribute in Attributes)
                copy.Attributes.SetAttributeValue(attribute.Id, attribute.Value);
            if (recursive)
                foreach (ObjectItem child in Children.ToList())
                    child.CopyTo(copy, true);
            return copy;
        }

        /// <summary>The children of a kind as the rows of a worksheet.</summary>
        public Worksheet OpenWorksheet(ObjectKind kind, WorksheetOpenBehavior behavior, List<AttributeId> columns)
        {
            return new Worksheet(Children.Where(c => c.Kind == kind).Select(c => new WorksheetRow(c)).ToList());
        }

        public ObjectCollection FindObjects(ObjectKind kind, SearchBehavior behavior = SearchBehavior.AllLevels)
        {
            return Search(behavior, o => o.Kind == kind);
        }

        public ObjectCollection FindObjects(FilterExpression filter, SearchBehavior behavior = SearchBehavior.AllLevels, bool historyFilter = true)
        {
            return Search(behavior, filter.Matches);
        }

        private ObjectCollection Search(SearchBehavior behavior, Func<ObjectItem, bool> match)
        {
            ObjectCollection found = new ObjectCollection();
            foreach (ObjectItem child in Children)
            {
                if (match(child)) found.Add(child);
                if (behavior != SearchBehavior.DirectDescendantsOnly) found.AddRange(child.Search(behavior, match));
            }
            return found;
        }
    }

    /// <summary>
    /// A project and its top folders.
    /// </summary>
    public class Project : ObjectItem
    {
        public Project()
            : base(ObjectKind.Project)
        {
            Project = this;
            Configuration = new ProjectConfiguration();
            FunctionsFolder = NewChild(ObjectKind.Folder_Functions);
            EquipmentFolder = NewChild(ObjectKind.Plant);
            InstallationLocationsFolder = NewChild(ObjectKind.InstallationLocationsFolder);
            DrawingsFolder = NewChild(ObjectKind.DrawingsFolder);
            MessagesFolder = NewChild(ObjectKind.Folder);
        }

        public ProjectConfiguration Configuration { get; private set; }
        public ObjectItem FunctionsFolder { get; private set; }
        public ObjectItem EquipmentFolder { get; private set; }
        public ObjectItem InstallationLocationsFolder { get; private set; }
        public ObjectItem DrawingsFolder { get; private set; }
        public ObjectItem MessagesFolder { get; private set; }
    }

    public class ProjectConfiguration
    {
        public bool ActivateInstallationLocationsFolder { get; set; }
    }

    /// <summary>
    /// A sheet (drawing or document).
    /// </summary>
    public class Sheet : ObjectItem
    {
        public Sheet()
            : base(ObjectKind.Sheet)
        {
        }

        public bool IsOpened { get; private set; }

        public void Open(SheetOpenBehavior behavior = SheetOpenBehavior.Foreground)
        {
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }
    }

    public class ObjectCollection : List<ObjectItem>
    {
        public ObjectCollection()
        {
        }

        public ObjectCollection(IEnumerable<ObjectItem> items)
            : base(items)
        {
        }
    }

    public class ObjectItemCollection : ObjectCollection
    {
        public void MoveTo(ObjectItem target)
        {
            ForEach(o => o.MoveTo(target));
        }

        public void CopyTo(ObjectItem target)
        {
            ForEach(o => o.CopyTo(target, true));
        }

        public void Delete(bool withChildren)
        {
            ForEach(o => o.Delete(withChildren));
        }
    }

    public class Worksheet
    {
        internal Worksheet(List<WorksheetRow> rows)
        {
            Rows = rows;
        }

        public List<WorksheetRow> Rows { get; private set; }
    }

    public class WorksheetRow
    {
        internal WorksheetRow(ObjectItem objectItem)
        {
            ObjectItem = objectItem;
        }

        public ObjectItem ObjectItem { get; private set; }
    }

    /// <summary>
    /// An attribute of an object.
    /// </summary>
    public class AttributeItem
    {
        public AttributeItem(AttributeId id, string name, AttributeType valueType = AttributeType.Undefined)
        {
            Id = id;
            Name = name;
            ValueType = valueType;
        }

        public AttributeId Id { get; private set; }
        public string Name { get; private set; }
        public AttributeType ValueType { get; private set; }
        public object Value { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsFromCatalog { get; set; }
        public bool IsManualEntry { get; set; }

        public bool IsEmptyValue
        {
            get { return Value == null || Value.ToString().Length == 0; }
        }

        /// <summary>The value as the user reads it.</summary>
        public string TranslateValue
        {
            get { return Value == null ? "" : Value.ToString(); }
        }

        public T CastValue<T>()
        {
            return (T)Convert.ChangeType(Value, typeof(T));
        }
    }

    /// <summary>
    /// The attributes of an object by their id.
    /// </summary>
    public class AttributeCollection : IEnumerable<AttributeItem>
    {
        private readonly Dictionary<AttributeId, AttributeItem> m_attributes = new Dictionary<AttributeId, AttributeItem>();

        public void Add(AttributeItem attribute)
        {
            m_attributes[attribute.Id] = attribute;
        }

        public bool TryFindById(AttributeId id, out AttributeItem attribute)
        {
            return m_attributes.TryGetValue(id, out attribute);
        }

        public bool TryFindById(int id, out AttributeItem attribute)
        {
            return TryFindById((AttributeId)id, out attribute);
        }

        public AttributeItem FindById(AttributeId id)
        {
            AttributeItem attribute;
            m_attributes.TryGetValue(id, out attribute);
            return attribute;
        }

        public string GetAttributeValue(AttributeId id)
        {
            AttributeItem attribute = FindById(id);
            return attribute == null || attribute.Value == null ? null : attribute.Value.ToString();
        }

        /// <summary>Sets the value, adding the attribute where the object has none of that id.</summary>
        public void SetAttributeValue(AttributeId id, object value, bool store = false)
        {
            AttributeItem attribute = FindById(id);
            if (attribute == null)
            {
                attribute = new AttributeItem(id, id.ToString());
                Add(attribute);
            }
            attribute.Value = value;
        }

        public IEnumerator<AttributeItem> GetEnumerator()
        {
            return m_attributes.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An association of an object: its role and the related object.
    /// </summary>
    public class AssociationItem
    {
        public AssociationItem(AssociationRole role, ObjectItem relatedObject)
        {
            Role = role;
            RelatedObject = relatedObject;
        }

        public AssociationRole Role { get; private set; }
        public ObjectItem RelatedObject { get; private set; }
    }

    /// <summary>
    /// The source (or target) associations of an object. Adding a source association adds the
    /// target association to the related object.
    /// </summary>
    public class AssociationCollection : List<AssociationItem>
    {
        private readonly ObjectItem m_owner;

        internal AssociationCollection(ObjectItem owner)
        {
            m_owner = owner;
        }

        public void Add(AssociationRole role, ObjectItem relatedObject)
        {
            Add(new AssociationItem(role, relatedObject));
            relatedObject.TargetAssociations.Add(new AssociationItem(role, m_owner));
        }

        public void Remove(AssociationRole role, ObjectItem relatedObject)
        {
            RemoveAll(a => a.Role == role && a.RelatedObject == relatedObject);
            relatedObject.TargetAssociations.RemoveAll(a => a.Role == role && a.RelatedObject == m_owner);
        }
    }

    /// <summary>
    /// Raised where a read-only attribute is written.
    /// </summary>
    public class AttributeReadOnlyException : Exception
    {
        public AttributeReadOnlyException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Installation location operations of the host.
    /// </summary>
    public static class LocationExtensions
    {
        /// <summary>Switches the associations of one location to another in the host; here nothing is switched.</summary>
        public static void ExecuteAssociationSwitch(ObjectItem target, ObjectItem source)
        {
        }
    }

    /// <summary>
    /// Search filter: an object kind and attribute conditions.
    /// </summary>
    public class FilterExpression
    {
        private readonly List<Tuple<AttributeId, object>> m_conditions = new List<Tuple<AttributeId, object>>();

        public ObjectKind? Kind { get; set; }
        public ObjectType? TypeId { get; set; }

        public void Add(AttributeId id, BinaryOperator op, object value)
        {
            m_conditions.Add(Tuple.Create(id, value));
        }

        internal bool Matches(ObjectItem item)
        {
            if (Kind.HasValue && item.Kind != Kind.Value) return false;
            if (TypeId.HasValue && item.TypeId != TypeId.Value) return false;
            return m_conditions.All(c => item.Attributes.GetAttributeValue(c.Item1) == (c.Item2 == null ? null : c.Item2.ToString()));
        }
    }
}
