/*
 * Models visitor groups and their members, keeps them in a file through DataContractSerializer,
 * and checks a member's number against all the others. GroupRepository.Load gives an empty array
 * when the file is absent. Save writes a Group.Clone copy of each group, so any IGroup or IMember
 * implementation is stored as Group and Member. MemberValidator enumerates the sequence it was
 * given again on each Validate call, so it sees later changes to that sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace SELVARIA.DalroVo.Groups
{
    public interface IMember
    {
        /// <summary>The visitor's licence number, as logged.</summary>
        string DLID { get; set; }
        string FullName { get; set; }
        string Comments { get; set; }
    }

    public interface IGroup
    {
        string Name { get; set; }
        IList<IMember> Members { get; }
    }

    public interface IGroupRepository
    {
        IEnumerable<IGroup> Load();
        void Save(IEnumerable<IGroup> groups);
    }

    [DataContract]
    public class Member : IMember
    {
        [DataMember] public string DLID { get; set; }
        [DataMember] public string FullName { get; set; }
        [DataMember] public string Comments { get; set; }
    }

    [DataContract]
    [KnownType(typeof(Member))]
    public class Group : IGroup
    {
        /// <summary>
        /// The private list is the serialized member, because Members has no setter.
        /// KnownType(Member) lets the serializer handle entries that are declared as IMember.
        /// </summary>
        [DataMember] private List<IMember> _members = new List<IMember>();

        [DataMember] public string Name { get; set; }

        public IList<IMember> Members
        {
            get { return _members; }
        }

        /// <summary>A working copy of a group and its members.</summary>
        public static Group Clone(IGroup group)
        {
            var copy = new Group { Name = group.Name };
            // Each member becomes a new Member object, so changing the copy's members leaves the
            // source group's members untouched.
            copy._members.AddRange(group.Members.Select(m => new Member { DLID = m.DLID, FullName = m.FullName, Comments = m.Comments }));
            return copy;
        }
    }

    /// <summary>
    /// Keeps the groups in a file.
    /// </summary>
    public class GroupRepository : IGroupRepository
    {
        private readonly string _file;
        private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(List<Group>));

        public GroupRepository(string file)
        {
            _file = file;
        }

        public IEnumerable<IGroup> Load()
        {
            if (!File.Exists(_file))
                return new IGroup[0];
            using (var stream = File.OpenRead(_file))
                return ((List<Group>)_serializer.ReadObject(stream)).ToArray();
        }

        public void Save(IEnumerable<IGroup> groups)
        {
            using (var stream = File.Create(_file))
                _serializer.WriteObject(stream, groups.Select(Group.Clone).ToList());
        }
    }

    /// <summary>
    /// Checks a member against all the members in groups: it needs a number and a name, and a
    /// number may stand in one group only.
    /// </summary>
    public class MemberValidator
    {
        private readonly IEnumerable<IMember> _members;

        public MemberValidator(IEnumerable<IMember> members)
        {
            _members = members;
        }

        /// <summary>Why the member is refused; null when it is valid.</summary>
        public string Validate(string dlid, string fullName, IMember editing)
        {
            if (String.IsNullOrWhiteSpace(dlid))
                return "The member needs a number.";
            if (String.IsNullOrWhiteSpace(fullName))
                return "The member needs a name.";
            // The edited member is matched by reference and skipped, so it may keep its own
            // number; pass null when adding a new member. Numbers compare exactly, so "A1" and
            // "a1" count as different numbers.
            if (_members.Any(m => m != editing && m.DLID == dlid))
                return "A member with the number " + dlid + " is already in a group.";
            return null;
        }
    }
}
