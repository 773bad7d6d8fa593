/*
 * Builds the protobuf-net type model that lets each RPC request travel as IMessage and be rebuilt
 * as its concrete class on the receiving side. InitializeProtobufTypes handles each request in
 * turn. It adds a closed Message<TArg, TResult>, the matching WcfMessageLorroRix<TArg, TResult>
 * and the concrete class to RuntimeTypeModel.Default, links them from the root down with numbered
 * sub-type entries, and then prepares the concrete serializer. A shorter chain places MessageRaw
 * under the streaming-result message, and the method ends by preparing the records that payloads
 * carry. The two static members after the method are not read by it.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using Atom.Core;
    using Atom.Network.Rpc;
    using System;
    using System.Collections.Generic;

    // Do not create instances of this class
    public static class KnownTypeListGenerated
    {
        /// <summary>
        /// Builds the protobuf-net type model for every request and reply message. It writes into
        /// RuntimeTypeModel.Default, which is shared by the whole process, so it must run once,
        /// before the first message is serialized or deserialized. A second call would add the same
        /// sub-type numbers to the same meta types again.
        /// </summary>
        public static void InitializeProtobufTypes()
        {
            // IMessage is the root of the inheritance tree. Every message type below hangs off it
            // through AddSubType, so a message sent as IMessage carries the field numbers needed
            // to rebuild the concrete type on the other side.
            var baseMetaType = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.IMessage), true);
            // With UseConstructor off, protobuf-net creates instances without running a
            // constructor. Field values therefore come only from the stream, and logic placed in a
            // constructor never runs on deserialization. The same setting is applied to every type
            // registered below.
            baseMetaType.UseConstructor = false;
            // Add returns the MetaType for the given type. The second argument, true, tells
            // protobuf-net to apply its default behaviour, which takes the serialization settings
            // from the attributes declared on the type. The result is kept in a variable because
            // the MessageRaw link below has to be made on this exact closed generic. Message<int,
            // StreamingMessageResult> is only one of many closed forms of Message in this method,
            // and each has its own MetaType and its own settings.
            var rpcMetaType = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::Atom.Network.Rpc.StreamingMessageResult>), true);
            // UseConstructor is a setting on one MetaType, so switching it off here affects only
            // this closed generic. Every Message<TArg, TResult> and WcfMessageLorroRix<TArg,
            // TResult> registered later is a separate MetaType. Each needs the same line of its
            // own, which is why every chain below repeats it for all three of its types.
            rpcMetaType.UseConstructor = false;
            // MessageRaw is added in a single expression because nothing is ever attached below
            // it, so its MetaType is not needed again after the constructor setting. It is also
            // prepared once more at the end of the method, together with the other types that come
            // from the shared networking library.
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.MessageRaw), true).UseConstructor = false;
            // Sub-type numbers go on the wire as field numbers, so sender and receiver must assign
            // the same number to the same type. Renumbering an existing entry, or reusing a number
            // for a different type, breaks messages exchanged with any peer built from the old
            // list.
            baseMetaType.AddSubType(5000, typeof(global::Atom.Network.Rpc.Message<int, global::Atom.Network.Rpc.StreamingMessageResult>));
            // MessageRaw is attached under the streaming-result message rather than directly under
            // IMessage. It is decoded as a nested sub-type of Message<int,
            // StreamingMessageResult>.
            rpcMetaType.AddSubType(5001, typeof(global::Atom.Network.Rpc.MessageRaw));
            // Each request type uses the same three-level chain with three consecutive numbers.
            // IMessage points to Message<TArg, TResult> with the first number, Message points to
            // WcfMessageLorroRix<TArg, TResult> with the second, and that points to the concrete
            // message with the third. For example, 10000, 10001 and 10002 here. A new message type
            // should take the next free triple after 10275.
            var rpcMetaType1 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, bool>), true);
            // Turning UseConstructor off skips field initializers as well as constructor bodies,
            // because C# compiles initializers into the constructor. A member declared with a
            // starting value, such as a list created in its declaration, is null or zero on the
            // receiving side unless the stream carries a value for it. The same applies to each of
            // the three types in every chain.
            rpcMetaType1.UseConstructor = false;
            // This is the middle layer of the chain. Its MetaType is kept because the concrete
            // request is attached to it two lines below. The closed generic
            // WcfMessageLorroRix<int, bool> is used by this request alone in the method, so no
            // second request is attached under the same parent.
            var wcfMessageLorroRixbase1 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, bool>), true);
            // By default protobuf-net does not write members whose value is zero or false. Because
            // no constructor runs on read, such a member is left at its CLR default. A 0 or false
            // that was sent therefore comes back as 0 or false, not as a value an initializer
            // would have put there.
            wcfMessageLorroRixbase1.UseConstructor = false;
            // The concrete request is the leaf of its chain. Nothing is attached under it, so its
            // MetaType is not kept in a variable. Its argument and result are plain int and bool,
            // so no nested Arguments or Results types take part in this chain.
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgClearAllExtrapolatedLaps), true).UseConstructor = false;
            // The three types are added to the model before AddSubType is called, so each link
            // refers to a meta type that is already configured with UseConstructor off.
            baseMetaType.AddSubType(10000, typeof(global::Atom.Network.Rpc.Message<int, bool>));
            // Worked size: a protobuf tag is the varint of (field number << 3) | wire type. For
            // 10001 that is 80008 plus a wire type of at most 7. Any value from 16384 to 2097151
            // takes three varint bytes, so this link costs three bytes of tag. The same holds for
            // every number from 5000 to 10275 used in this method, while field numbers from 16 to
            // 2047 would fit in two bytes.
            rpcMetaType1.AddSubType(10001, typeof(WcfMessageLorroRix<int, bool>));
            // Decoding trace for this request: reading as IMessage, protobuf-net meets field 10000
            // and moves to Message<int, bool>. Inside that it meets 10001 and moves to
            // WcfMessageLorroRix<int, bool>. Inside that, 10002 selects
            // WcfMsgClearAllExtrapolatedLaps, the class whose instance is finally created. A
            // receiver whose model lacks any one of the three links cannot reach the concrete type
            // from IMessage.
            wcfMessageLorroRixbase1.AddSubType(10002, typeof(WcfMsgClearAllExtrapolatedLaps));
            // PrepareSerializer builds the serializer for this type right away. The cost is paid
            // during startup instead of on the first message of this kind.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgClearAllExtrapolatedLaps>();

            // Every closed generic pair is a separate meta type. Because each request declares its
            // own Arguments and Results types, each request gets its own Message and
            // WcfMessageLorroRix entries and never shares a parent with another request.
            var rpcMetaType2 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgCopyEvent.Arguments, WcfMsgCopyEvent.Results>), true);
            // Worked numbering: the blocks are numbered by the suffix N of their variables, and
            // the first number of block N is 10000 + 3 × (N − 1). Here N = 2 gives 10003, followed
            // by 10004 and 10005. In the same way, N = 24 gives 10069, and N = 92 gives 10273, the
            // first number of the last block in the method.
            rpcMetaType2.UseConstructor = false;
            // The wire carries field numbers, not type names. Renaming WcfMsgCopyEvent or its
            // nested Arguments and Results types leaves the encoded form unchanged, provided two
            // things hold. The numbers in this block must stay attached to the same chain, and the
            // member numbers declared inside those types must stay the same.
            var wcfMessageLorroRixbase2 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgCopyEvent.Arguments, WcfMsgCopyEvent.Results>), true);
            wcfMessageLorroRixbase2.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgCopyEvent), true).UseConstructor = false;
            baseMetaType.AddSubType(10003, typeof(global::Atom.Network.Rpc.Message<WcfMsgCopyEvent.Arguments, WcfMsgCopyEvent.Results>));
            // A sub-type number only has to be unique under its own parent. It must also differ
            // from the member field numbers that the parent declares, because the sub-type entry
            // and those members share one protobuf message. 10004 lives in the field space of this
            // Message closed generic alone. The single running counter across all parents is
            // stricter than that rule, and it makes each number in the method name exactly one
            // link.
            rpcMetaType2.AddSubType(10004, typeof(WcfMessageLorroRix<WcfMsgCopyEvent.Arguments, WcfMsgCopyEvent.Results>));
            wcfMessageLorroRixbase2.AddSubType(10005, typeof(WcfMsgCopyEvent));
            // This call comes only after all three links of the chain exist. When the serializer
            // for WcfMsgCopyEvent is built, the model therefore already knows both of its parents
            // and its link from IMessage.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgCopyEvent>();

            var rpcMetaType3 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgCopySession.Arguments, WcfMsgCopySession.Results>), true);
            rpcMetaType3.UseConstructor = false;
            var wcfMessageLorroRixbase3 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgCopySession.Arguments, WcfMsgCopySession.Results>), true);
            wcfMessageLorroRixbase3.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgCopySession), true).UseConstructor = false;
            baseMetaType.AddSubType(10006, typeof(global::Atom.Network.Rpc.Message<WcfMsgCopySession.Arguments, WcfMsgCopySession.Results>));
            rpcMetaType3.AddSubType(10007, typeof(WcfMessageLorroRix<WcfMsgCopySession.Arguments, WcfMsgCopySession.Results>));
            wcfMessageLorroRixbase3.AddSubType(10008, typeof(WcfMsgCopySession));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgCopySession>();

            var rpcMetaType4 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDatabaseChanging.Arguments, WcfMsgDatabaseChanging.Results>), true);
            rpcMetaType4.UseConstructor = false;
            var wcfMessageLorroRixbase4 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDatabaseChanging.Arguments, WcfMsgDatabaseChanging.Results>), true);
            wcfMessageLorroRixbase4.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDatabaseChanging), true).UseConstructor = false;
            // The numbers 10009 to 10011 decide only which class is decoded at each level. What is
            // read inside each level depends on the member numbers of
            // WcfMsgDatabaseChanging.Arguments and Results and of the parent types. Changing those
            // members therefore affects compatibility with other peers even when this block stays
            // untouched.
            baseMetaType.AddSubType(10009, typeof(global::Atom.Network.Rpc.Message<WcfMsgDatabaseChanging.Arguments, WcfMsgDatabaseChanging.Results>));
            rpcMetaType4.AddSubType(10010, typeof(WcfMessageLorroRix<WcfMsgDatabaseChanging.Arguments, WcfMsgDatabaseChanging.Results>));
            wcfMessageLorroRixbase4.AddSubType(10011, typeof(WcfMsgDatabaseChanging));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDatabaseChanging>();

            var rpcMetaType5 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCars.Arguments, WcfMsgDeleteCars.Results>), true);
            rpcMetaType5.UseConstructor = false;
            var wcfMessageLorroRixbase5 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteCars.Arguments, WcfMsgDeleteCars.Results>), true);
            wcfMessageLorroRixbase5.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteCars), true).UseConstructor = false;
            // Counting the calls: the 5000 entry plus one root link in each of the 92 request
            // blocks gives IMessage 93 direct sub-types, all with distinct numbers.
            baseMetaType.AddSubType(10012, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCars.Arguments, WcfMsgDeleteCars.Results>));
            // Each rpcMetaType and wcfMessageLorroRixbase variable receives exactly one AddSubType
            // call. Under any given Message or WcfMessageLorroRix parent, only one sub-type number
            // is registered, and it leads to the next level of the same request.
            rpcMetaType5.AddSubType(10013, typeof(WcfMessageLorroRix<WcfMsgDeleteCars.Arguments, WcfMsgDeleteCars.Results>));
            wcfMessageLorroRixbase5.AddSubType(10014, typeof(WcfMsgDeleteCars));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteCars>();

            var rpcMetaType6 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteClass.Arguments, WcfMsgDeleteClass.Results>), true);
            rpcMetaType6.UseConstructor = false;
            var wcfMessageLorroRixbase6 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteClass.Arguments, WcfMsgDeleteClass.Results>), true);
            wcfMessageLorroRixbase6.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteClass), true).UseConstructor = false;
            // The root link is made on baseMetaType, the MetaType for IMessage returned by the
            // first Add in the method. Every block reuses that one object rather than looking
            // IMessage up again, and it is the only variable shared between blocks.
            baseMetaType.AddSubType(10015, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteClass.Arguments, WcfMsgDeleteClass.Results>));
            rpcMetaType6.AddSubType(10016, typeof(WcfMessageLorroRix<WcfMsgDeleteClass.Arguments, WcfMsgDeleteClass.Results>));
            wcfMessageLorroRixbase6.AddSubType(10017, typeof(WcfMsgDeleteClass));
            // The static Serializer methods work on RuntimeTypeModel.Default, the same model the
            // Add calls configure, and that ties this preparation to the settings made above. A
            // serializer prepared in a separate RuntimeTypeModel would not be used for messages
            // sent through this one.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteClass>();

            var rpcMetaType7 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomFields.Arguments, WcfMsgDeleteCustomFields.Results>), true);
            rpcMetaType7.UseConstructor = false;
            var wcfMessageLorroRixbase7 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteCustomFields.Arguments, WcfMsgDeleteCustomFields.Results>), true);
            wcfMessageLorroRixbase7.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteCustomFields), true).UseConstructor = false;
            // The field numbers, not the position of a block, decide the wire format. Moving a
            // whole block up or down together with its numbers leaves every message unchanged.
            // Keeping a block where it is but giving it new numbers changes what peers see.
            baseMetaType.AddSubType(10018, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomFields.Arguments, WcfMsgDeleteCustomFields.Results>));
            rpcMetaType7.AddSubType(10019, typeof(WcfMessageLorroRix<WcfMsgDeleteCustomFields.Arguments, WcfMsgDeleteCustomFields.Results>));
            wcfMessageLorroRixbase7.AddSubType(10020, typeof(WcfMsgDeleteCustomFields));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteCustomFields>();

            var rpcMetaType8 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomValues.Arguments, WcfMsgDeleteCustomValues.Results>), true);
            rpcMetaType8.UseConstructor = false;
            // When a block is copied for a new request, the closed generic must be spelled the
            // same in its Add line and in both AddSubType lines that name it. Message<int,
            // IEnumerable<Event>> and Message<long, IEnumerable<Event>> are unrelated types. If
            // the spellings differ, a link points at a type that was never set up here with
            // UseConstructor off.
            var wcfMessageLorroRixbase8 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteCustomValues.Arguments, WcfMsgDeleteCustomValues.Results>), true);
            wcfMessageLorroRixbase8.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteCustomValues), true).UseConstructor = false;
            baseMetaType.AddSubType(10021, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomValues.Arguments, WcfMsgDeleteCustomValues.Results>));
            rpcMetaType8.AddSubType(10022, typeof(WcfMessageLorroRix<WcfMsgDeleteCustomValues.Arguments, WcfMsgDeleteCustomValues.Results>));
            wcfMessageLorroRixbase8.AddSubType(10023, typeof(WcfMsgDeleteCustomValues));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteCustomValues>();

            var rpcMetaType9 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomViews.Arguments, WcfMsgDeleteCustomViews.Results>), true);
            rpcMetaType9.UseConstructor = false;
            var wcfMessageLorroRixbase9 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteCustomViews.Arguments, WcfMsgDeleteCustomViews.Results>), true);
            wcfMessageLorroRixbase9.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteCustomViews), true).UseConstructor = false;
            // Encoding this request as IMessage nests three levels. Field 10024 holds the Message
            // level, inside it 10025 holds the WcfMessageLorroRix level, and inside that 10026
            // holds the fields of WcfMsgDeleteCustomViews. At three bytes per tag, the type
            // information alone adds nine bytes before any argument is written.
            baseMetaType.AddSubType(10024, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteCustomViews.Arguments, WcfMsgDeleteCustomViews.Results>));
            rpcMetaType9.AddSubType(10025, typeof(WcfMessageLorroRix<WcfMsgDeleteCustomViews.Arguments, WcfMsgDeleteCustomViews.Results>));
            wcfMessageLorroRixbase9.AddSubType(10026, typeof(WcfMsgDeleteCustomViews));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteCustomViews>();

            var rpcMetaType10 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteDrivers.Arguments, WcfMsgDeleteDrivers.Results>), true);
            rpcMetaType10.UseConstructor = false;
            var wcfMessageLorroRixbase10 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteDrivers.Arguments, WcfMsgDeleteDrivers.Results>), true);
            wcfMessageLorroRixbase10.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteDrivers), true).UseConstructor = false;
            baseMetaType.AddSubType(10027, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteDrivers.Arguments, WcfMsgDeleteDrivers.Results>));
            rpcMetaType10.AddSubType(10028, typeof(WcfMessageLorroRix<WcfMsgDeleteDrivers.Arguments, WcfMsgDeleteDrivers.Results>));
            wcfMessageLorroRixbase10.AddSubType(10029, typeof(WcfMsgDeleteDrivers));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteDrivers>();

            var rpcMetaType11 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteEvent.Arguments, WcfMsgDeleteEvent.Results>), true);
            rpcMetaType11.UseConstructor = false;
            var wcfMessageLorroRixbase11 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteEvent.Arguments, WcfMsgDeleteEvent.Results>), true);
            wcfMessageLorroRixbase11.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteEvent), true).UseConstructor = false;
            baseMetaType.AddSubType(10030, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteEvent.Arguments, WcfMsgDeleteEvent.Results>));
            rpcMetaType11.AddSubType(10031, typeof(WcfMessageLorroRix<WcfMsgDeleteEvent.Arguments, WcfMsgDeleteEvent.Results>));
            wcfMessageLorroRixbase11.AddSubType(10032, typeof(WcfMsgDeleteEvent));
            // Inside the request blocks, PrepareSerializer is called once per concrete request.
            // The Message and WcfMessageLorroRix parents are never passed to it directly, so no
            // serializer in these blocks is prepared for a parent type on its own.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteEvent>();

            var rpcMetaType12 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteInOutTimes.Arguments, WcfMsgDeleteInOutTimes.Results>), true);
            rpcMetaType12.UseConstructor = false;
            var wcfMessageLorroRixbase12 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteInOutTimes.Arguments, WcfMsgDeleteInOutTimes.Results>), true);
            wcfMessageLorroRixbase12.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteInOutTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10033, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteInOutTimes.Arguments, WcfMsgDeleteInOutTimes.Results>));
            rpcMetaType12.AddSubType(10034, typeof(WcfMessageLorroRix<WcfMsgDeleteInOutTimes.Arguments, WcfMsgDeleteInOutTimes.Results>));
            wcfMessageLorroRixbase12.AddSubType(10035, typeof(WcfMsgDeleteInOutTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteInOutTimes>();

            var rpcMetaType13 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteInterTimes.Arguments, WcfMsgDeleteInterTimes.Results>), true);
            rpcMetaType13.UseConstructor = false;
            var wcfMessageLorroRixbase13 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteInterTimes.Arguments, WcfMsgDeleteInterTimes.Results>), true);
            wcfMessageLorroRixbase13.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteInterTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10036, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteInterTimes.Arguments, WcfMsgDeleteInterTimes.Results>));
            rpcMetaType13.AddSubType(10037, typeof(WcfMessageLorroRix<WcfMsgDeleteInterTimes.Arguments, WcfMsgDeleteInterTimes.Results>));
            // To read a number back to its request, take F from 10000 up. N = (F − 10000) / 3 + 1
            // with whole-number division, and (F − 10000) mod 3 gives the level: 0 for the
            // IMessage link, 1 for the Message link and 2 for the leaf. F = 10038 gives N = 13 and
            // level 2, which is this link to WcfMsgDeleteInterTimes.
            wcfMessageLorroRixbase13.AddSubType(10038, typeof(WcfMsgDeleteInterTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteInterTimes>();

            var rpcMetaType14 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteLapTimes.Arguments, WcfMsgDeleteLapTimes.Results>), true);
            rpcMetaType14.UseConstructor = false;
            var wcfMessageLorroRixbase14 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteLapTimes.Arguments, WcfMsgDeleteLapTimes.Results>), true);
            wcfMessageLorroRixbase14.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteLapTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10039, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteLapTimes.Arguments, WcfMsgDeleteLapTimes.Results>));
            rpcMetaType14.AddSubType(10040, typeof(WcfMessageLorroRix<WcfMsgDeleteLapTimes.Arguments, WcfMsgDeleteLapTimes.Results>));
            wcfMessageLorroRixbase14.AddSubType(10041, typeof(WcfMsgDeleteLapTimes));
            // The concrete request types are leaves of the model built here. A class deriving from
            // one of them would need its own AddSubType call on that leaf's MetaType, with a
            // number in the leaf's field space. No such call appears in this method.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteLapTimes>();

            var rpcMetaType15 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteMediaRecordInfos.Arguments, WcfMsgDeleteMediaRecordInfos.Results>), true);
            rpcMetaType15.UseConstructor = false;
            var wcfMessageLorroRixbase15 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteMediaRecordInfos.Arguments, WcfMsgDeleteMediaRecordInfos.Results>), true);
            wcfMessageLorroRixbase15.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteMediaRecordInfos), true).UseConstructor = false;
            baseMetaType.AddSubType(10042, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteMediaRecordInfos.Arguments, WcfMsgDeleteMediaRecordInfos.Results>));
            rpcMetaType15.AddSubType(10043, typeof(WcfMessageLorroRix<WcfMsgDeleteMediaRecordInfos.Arguments, WcfMsgDeleteMediaRecordInfos.Results>));
            wcfMessageLorroRixbase15.AddSubType(10044, typeof(WcfMsgDeleteMediaRecordInfos));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteMediaRecordInfos>();

            var rpcMetaType16 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeletePitBoardPresets.Arguments, WcfMsgDeletePitBoardPresets.Results>), true);
            rpcMetaType16.UseConstructor = false;
            var wcfMessageLorroRixbase16 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeletePitBoardPresets.Arguments, WcfMsgDeletePitBoardPresets.Results>), true);
            wcfMessageLorroRixbase16.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeletePitBoardPresets), true).UseConstructor = false;
            baseMetaType.AddSubType(10045, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeletePitBoardPresets.Arguments, WcfMsgDeletePitBoardPresets.Results>));
            rpcMetaType16.AddSubType(10046, typeof(WcfMessageLorroRix<WcfMsgDeletePitBoardPresets.Arguments, WcfMsgDeletePitBoardPresets.Results>));
            wcfMessageLorroRixbase16.AddSubType(10047, typeof(WcfMsgDeletePitBoardPresets));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeletePitBoardPresets>();

            var rpcMetaType17 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteRaceItems.Arguments, WcfMsgDeleteRaceItems.Results>), true);
            rpcMetaType17.UseConstructor = false;
            var wcfMessageLorroRixbase17 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteRaceItems.Arguments, WcfMsgDeleteRaceItems.Results>), true);
            wcfMessageLorroRixbase17.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteRaceItems), true).UseConstructor = false;
            baseMetaType.AddSubType(10048, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteRaceItems.Arguments, WcfMsgDeleteRaceItems.Results>));
            rpcMetaType17.AddSubType(10049, typeof(WcfMessageLorroRix<WcfMsgDeleteRaceItems.Arguments, WcfMsgDeleteRaceItems.Results>));
            wcfMessageLorroRixbase17.AddSubType(10050, typeof(WcfMsgDeleteRaceItems));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteRaceItems>();

            var rpcMetaType18 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteRaceMessages.Arguments, WcfMsgDeleteRaceMessages.Results>), true);
            rpcMetaType18.UseConstructor = false;
            var wcfMessageLorroRixbase18 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteRaceMessages.Arguments, WcfMsgDeleteRaceMessages.Results>), true);
            wcfMessageLorroRixbase18.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteRaceMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10051, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteRaceMessages.Arguments, WcfMsgDeleteRaceMessages.Results>));
            rpcMetaType18.AddSubType(10052, typeof(WcfMessageLorroRix<WcfMsgDeleteRaceMessages.Arguments, WcfMsgDeleteRaceMessages.Results>));
            wcfMessageLorroRixbase18.AddSubType(10053, typeof(WcfMsgDeleteRaceMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteRaceMessages>();

            var rpcMetaType19 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteReport.Arguments, WcfMsgDeleteReport.Results>), true);
            rpcMetaType19.UseConstructor = false;
            var wcfMessageLorroRixbase19 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteReport.Arguments, WcfMsgDeleteReport.Results>), true);
            wcfMessageLorroRixbase19.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10054, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteReport.Arguments, WcfMsgDeleteReport.Results>));
            rpcMetaType19.AddSubType(10055, typeof(WcfMessageLorroRix<WcfMsgDeleteReport.Arguments, WcfMsgDeleteReport.Results>));
            wcfMessageLorroRixbase19.AddSubType(10056, typeof(WcfMsgDeleteReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteReport>();

            var rpcMetaType20 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteSession.Arguments, WcfMsgDeleteSession.Results>), true);
            rpcMetaType20.UseConstructor = false;
            var wcfMessageLorroRixbase20 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteSession.Arguments, WcfMsgDeleteSession.Results>), true);
            wcfMessageLorroRixbase20.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteSession), true).UseConstructor = false;
            // Apart from baseMetaType, no variable is shared between blocks; each block creates
            // and uses its own rpcMetaType and wcfMessageLorroRixbase pair. The only cross-block
            // rule is that the numbers given to baseMetaType stay distinct from one another and
            // from 5000.
            baseMetaType.AddSubType(10057, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteSession.Arguments, WcfMsgDeleteSession.Results>));
            rpcMetaType20.AddSubType(10058, typeof(WcfMessageLorroRix<WcfMsgDeleteSession.Arguments, WcfMsgDeleteSession.Results>));
            wcfMessageLorroRixbase20.AddSubType(10059, typeof(WcfMsgDeleteSession));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteSession>();

            var rpcMetaType21 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteSpeedAcs.Arguments, WcfMsgDeleteSpeedAcs.Results>), true);
            rpcMetaType21.UseConstructor = false;
            var wcfMessageLorroRixbase21 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteSpeedAcs.Arguments, WcfMsgDeleteSpeedAcs.Results>), true);
            wcfMessageLorroRixbase21.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteSpeedAcs), true).UseConstructor = false;
            baseMetaType.AddSubType(10060, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteSpeedAcs.Arguments, WcfMsgDeleteSpeedAcs.Results>));
            rpcMetaType21.AddSubType(10061, typeof(WcfMessageLorroRix<WcfMsgDeleteSpeedAcs.Arguments, WcfMsgDeleteSpeedAcs.Results>));
            wcfMessageLorroRixbase21.AddSubType(10062, typeof(WcfMsgDeleteSpeedAcs));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteSpeedAcs>();

            var rpcMetaType22 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteTextMessages.Arguments, WcfMsgDeleteTextMessages.Results>), true);
            rpcMetaType22.UseConstructor = false;
            var wcfMessageLorroRixbase22 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteTextMessages.Arguments, WcfMsgDeleteTextMessages.Results>), true);
            wcfMessageLorroRixbase22.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteTextMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10063, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteTextMessages.Arguments, WcfMsgDeleteTextMessages.Results>));
            rpcMetaType22.AddSubType(10064, typeof(WcfMessageLorroRix<WcfMsgDeleteTextMessages.Arguments, WcfMsgDeleteTextMessages.Results>));
            wcfMessageLorroRixbase22.AddSubType(10065, typeof(WcfMsgDeleteTextMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteTextMessages>();

            var rpcMetaType23 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteTracks.Arguments, WcfMsgDeleteTracks.Results>), true);
            rpcMetaType23.UseConstructor = false;
            var wcfMessageLorroRixbase23 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDeleteTracks.Arguments, WcfMsgDeleteTracks.Results>), true);
            wcfMessageLorroRixbase23.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDeleteTracks), true).UseConstructor = false;
            baseMetaType.AddSubType(10066, typeof(global::Atom.Network.Rpc.Message<WcfMsgDeleteTracks.Arguments, WcfMsgDeleteTracks.Results>));
            rpcMetaType23.AddSubType(10067, typeof(WcfMessageLorroRix<WcfMsgDeleteTracks.Arguments, WcfMsgDeleteTracks.Results>));
            wcfMessageLorroRixbase23.AddSubType(10068, typeof(WcfMsgDeleteTracks));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDeleteTracks>();

            // These arguments and results are plain framework types or shared records, not nested
            // Arguments and Results types. The closed generic is still unique in this list, so
            // adding it to the model happens only once.
            var rpcMetaType24 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<global::System.Guid[], global::LorroRix.ObjectData.ClientInfoList>), true);
            // Guid is not a native protobuf type. protobuf-net writes each Guid as a small nested
            // message of two fixed 64-bit fields, so every element of the Guid[] argument costs
            // about 18 bytes of content plus its own framing.
            rpcMetaType24.UseConstructor = false;
            var wcfMessageLorroRixbase24 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<global::System.Guid[], global::LorroRix.ObjectData.ClientInfoList>), true);
            wcfMessageLorroRixbase24.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDisconnectClients), true).UseConstructor = false;
            baseMetaType.AddSubType(10069, typeof(global::Atom.Network.Rpc.Message<global::System.Guid[], global::LorroRix.ObjectData.ClientInfoList>));
            rpcMetaType24.AddSubType(10070, typeof(WcfMessageLorroRix<global::System.Guid[], global::LorroRix.ObjectData.ClientInfoList>));
            wcfMessageLorroRixbase24.AddSubType(10071, typeof(WcfMsgDisconnectClients));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDisconnectClients>();

            var rpcMetaType25 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgDuplicateTrack.Arguments, WcfMsgDuplicateTrack.Results>), true);
            rpcMetaType25.UseConstructor = false;
            var wcfMessageLorroRixbase25 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgDuplicateTrack.Arguments, WcfMsgDuplicateTrack.Results>), true);
            // With UseConstructor off, protobuf-net creates the object without calling any
            // constructor. A type in these chains therefore does not need a parameterless
            // constructor to be rebuilt from the stream, and a constructor with parameters never
            // stands in the way of deserialization.
            wcfMessageLorroRixbase25.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgDuplicateTrack), true).UseConstructor = false;
            baseMetaType.AddSubType(10072, typeof(global::Atom.Network.Rpc.Message<WcfMsgDuplicateTrack.Arguments, WcfMsgDuplicateTrack.Results>));
            rpcMetaType25.AddSubType(10073, typeof(WcfMessageLorroRix<WcfMsgDuplicateTrack.Arguments, WcfMsgDuplicateTrack.Results>));
            wcfMessageLorroRixbase25.AddSubType(10074, typeof(WcfMsgDuplicateTrack));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgDuplicateTrack>();

            // The results are declared as IEnumerable. protobuf-net has to pick a concrete
            // collection when it reads the data, so a receiver should expect some list-like type,
            // not necessarily the one the sender used.
            var rpcMetaType26 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Car>>), true);
            // The argument here is a long. protobuf encodes int and long as the same varint bytes
            // for any value both can hold. The two key types differ only in the closed generic
            // they produce, not in how a value is written: 42 is the single byte 0x2A in either
            // case.
            rpcMetaType26.UseConstructor = false;
            var wcfMessageLorroRixbase26 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Car>>), true);
            wcfMessageLorroRixbase26.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllCars), true).UseConstructor = false;
            baseMetaType.AddSubType(10075, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Car>>));
            rpcMetaType26.AddSubType(10076, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Car>>));
            wcfMessageLorroRixbase26.AddSubType(10077, typeof(WcfMsgGetAllCars));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllCars>();

            var rpcMetaType27 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Class>>), true);
            // GetAllCars and GetAllClass differ only in the element type of their results, Car
            // against Class. That difference alone makes Message<long, IEnumerable<Car>> and
            // Message<long, IEnumerable<Class>> separate closed generics, so each request gets its
            // own parents and numbers.
            rpcMetaType27.UseConstructor = false;
            var wcfMessageLorroRixbase27 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Class>>), true);
            wcfMessageLorroRixbase27.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllClass), true).UseConstructor = false;
            baseMetaType.AddSubType(10078, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Class>>));
            rpcMetaType27.AddSubType(10079, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Class>>));
            wcfMessageLorroRixbase27.AddSubType(10080, typeof(WcfMsgGetAllClass));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllClass>();

            // Message<int, ClientInfoList> differs from the Guid[] pairing used for disconnecting
            // clients, so it needs its own chain. If two requests ever declared the same closed
            // generic pair, the second Add and AddSubType would collide with the first.
            var rpcMetaType28 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.ClientInfoList>), true);
            rpcMetaType28.UseConstructor = false;
            var wcfMessageLorroRixbase28 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.ClientInfoList>), true);
            wcfMessageLorroRixbase28.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllConnectedClient), true).UseConstructor = false;
            baseMetaType.AddSubType(10081, typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.ClientInfoList>));
            rpcMetaType28.AddSubType(10082, typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.ClientInfoList>));
            wcfMessageLorroRixbase28.AddSubType(10083, typeof(WcfMsgGetAllConnectedClient));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllConnectedClient>();

            var rpcMetaType29 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomField>>), true);
            rpcMetaType29.UseConstructor = false;
            var wcfMessageLorroRixbase29 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomField>>), true);
            wcfMessageLorroRixbase29.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllCustomFields), true).UseConstructor = false;
            baseMetaType.AddSubType(10084, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomField>>));
            rpcMetaType29.AddSubType(10085, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomField>>));
            wcfMessageLorroRixbase29.AddSubType(10086, typeof(WcfMsgGetAllCustomFields));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllCustomFields>();

            var rpcMetaType30 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllCustomValues.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomValue>>), true);
            // Here a nested Arguments type is paired with a framework result,
            // IEnumerable<CustomValue>. The closed generic is unique because
            // WcfMsgGetAllCustomValues.Arguments belongs to this request alone, even though the
            // result side follows the plain IEnumerable pattern.
            rpcMetaType30.UseConstructor = false;
            var wcfMessageLorroRixbase30 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllCustomValues.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomValue>>), true);
            wcfMessageLorroRixbase30.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllCustomValues), true).UseConstructor = false;
            baseMetaType.AddSubType(10087, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllCustomValues.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomValue>>));
            rpcMetaType30.AddSubType(10088, typeof(WcfMessageLorroRix<WcfMsgGetAllCustomValues.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomValue>>));
            wcfMessageLorroRixbase30.AddSubType(10089, typeof(WcfMsgGetAllCustomValues));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllCustomValues>();

            var rpcMetaType31 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomView>>), true);
            rpcMetaType31.UseConstructor = false;
            var wcfMessageLorroRixbase31 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomView>>), true);
            wcfMessageLorroRixbase31.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllCustomViews), true).UseConstructor = false;
            baseMetaType.AddSubType(10090, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomView>>));
            rpcMetaType31.AddSubType(10091, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.CustomView>>));
            wcfMessageLorroRixbase31.AddSubType(10092, typeof(WcfMsgGetAllCustomViews));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllCustomViews>();

            var rpcMetaType32 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Driver>>), true);
            rpcMetaType32.UseConstructor = false;
            var wcfMessageLorroRixbase32 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Driver>>), true);
            wcfMessageLorroRixbase32.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllDrivers), true).UseConstructor = false;
            baseMetaType.AddSubType(10093, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Driver>>));
            rpcMetaType32.AddSubType(10094, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Driver>>));
            wcfMessageLorroRixbase32.AddSubType(10095, typeof(WcfMsgGetAllDrivers));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllDrivers>();

            var rpcMetaType33 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Event>>), true);
            // GetAllEvents takes an int key where GetAllCars and several neighbouring reads take a
            // long. protobuf writes a negative int as a ten-byte varint, the same as a negative
            // long. A key of −1 therefore costs ten bytes, while a small positive key costs one.
            rpcMetaType33.UseConstructor = false;
            var wcfMessageLorroRixbase33 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Event>>), true);
            wcfMessageLorroRixbase33.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllEvents), true).UseConstructor = false;
            baseMetaType.AddSubType(10096, typeof(global::Atom.Network.Rpc.Message<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Event>>));
            rpcMetaType33.AddSubType(10097, typeof(WcfMessageLorroRix<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Event>>));
            wcfMessageLorroRixbase33.AddSubType(10098, typeof(WcfMsgGetAllEvents));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllEvents>();

            var rpcMetaType34 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllGpsInfos.Arguments, WcfMsgGetAllGpsInfos.Results>), true);
            rpcMetaType34.UseConstructor = false;
            var wcfMessageLorroRixbase34 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllGpsInfos.Arguments, WcfMsgGetAllGpsInfos.Results>), true);
            wcfMessageLorroRixbase34.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllGpsInfos), true).UseConstructor = false;
            baseMetaType.AddSubType(10099, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllGpsInfos.Arguments, WcfMsgGetAllGpsInfos.Results>));
            rpcMetaType34.AddSubType(10100, typeof(WcfMessageLorroRix<WcfMsgGetAllGpsInfos.Arguments, WcfMsgGetAllGpsInfos.Results>));
            wcfMessageLorroRixbase34.AddSubType(10101, typeof(WcfMsgGetAllGpsInfos));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllGpsInfos>();

            var rpcMetaType35 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllInOutTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InOutTime>>), true);
            // The in-out, intermediate and lap time reads each pair a nested Arguments type with
            // an IEnumerable of a shared record. Each still gets a closed generic of its own
            // through its Arguments type, even though the result side is a plain IEnumerable.
            rpcMetaType35.UseConstructor = false;
            var wcfMessageLorroRixbase35 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllInOutTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InOutTime>>), true);
            wcfMessageLorroRixbase35.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllInOutTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10102, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllInOutTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InOutTime>>));
            rpcMetaType35.AddSubType(10103, typeof(WcfMessageLorroRix<WcfMsgGetAllInOutTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InOutTime>>));
            wcfMessageLorroRixbase35.AddSubType(10104, typeof(WcfMsgGetAllInOutTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllInOutTimes>();

            var rpcMetaType36 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllInterTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InterTime>>), true);
            rpcMetaType36.UseConstructor = false;
            var wcfMessageLorroRixbase36 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllInterTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InterTime>>), true);
            wcfMessageLorroRixbase36.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllInterTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10105, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllInterTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InterTime>>));
            rpcMetaType36.AddSubType(10106, typeof(WcfMessageLorroRix<WcfMsgGetAllInterTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.InterTime>>));
            wcfMessageLorroRixbase36.AddSubType(10107, typeof(WcfMsgGetAllInterTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllInterTimes>();

            var rpcMetaType37 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllLapTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.LapTime>>), true);
            rpcMetaType37.UseConstructor = false;
            var wcfMessageLorroRixbase37 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllLapTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.LapTime>>), true);
            wcfMessageLorroRixbase37.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllLapTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10108, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllLapTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.LapTime>>));
            rpcMetaType37.AddSubType(10109, typeof(WcfMessageLorroRix<WcfMsgGetAllLapTimes.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.LapTime>>));
            wcfMessageLorroRixbase37.AddSubType(10110, typeof(WcfMsgGetAllLapTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllLapTimes>();

            var rpcMetaType38 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllLapTimesByCarAndSession.Arguments, WcfMsgGetAllLapTimesByCarAndSession.Results>), true);
            // The two lap-time reads use different shapes. GetAllLapTimes returns
            // IEnumerable<LapTime> under 10108, while this request returns its own nested Results.
            // Their parents are unrelated, so a change to one request's result type leaves the
            // other's numbers and layout alone.
            rpcMetaType38.UseConstructor = false;
            var wcfMessageLorroRixbase38 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllLapTimesByCarAndSession.Arguments, WcfMsgGetAllLapTimesByCarAndSession.Results>), true);
            wcfMessageLorroRixbase38.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllLapTimesByCarAndSession), true).UseConstructor = false;
            baseMetaType.AddSubType(10111, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllLapTimesByCarAndSession.Arguments, WcfMsgGetAllLapTimesByCarAndSession.Results>));
            rpcMetaType38.AddSubType(10112, typeof(WcfMessageLorroRix<WcfMsgGetAllLapTimesByCarAndSession.Arguments, WcfMsgGetAllLapTimesByCarAndSession.Results>));
            wcfMessageLorroRixbase38.AddSubType(10113, typeof(WcfMsgGetAllLapTimesByCarAndSession));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllLapTimesByCarAndSession>();

            var rpcMetaType39 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.MediaRecordInfo>>), true);
            rpcMetaType39.UseConstructor = false;
            var wcfMessageLorroRixbase39 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.MediaRecordInfo>>), true);
            wcfMessageLorroRixbase39.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllMediaRecordInfos), true).UseConstructor = false;
            baseMetaType.AddSubType(10114, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.MediaRecordInfo>>));
            rpcMetaType39.AddSubType(10115, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.MediaRecordInfo>>));
            wcfMessageLorroRixbase39.AddSubType(10116, typeof(WcfMsgGetAllMediaRecordInfos));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllMediaRecordInfos>();

            var rpcMetaType40 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.PitBoardPreset>>), true);
            rpcMetaType40.UseConstructor = false;
            var wcfMessageLorroRixbase40 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.PitBoardPreset>>), true);
            wcfMessageLorroRixbase40.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllPitBoardPresets), true).UseConstructor = false;
            baseMetaType.AddSubType(10117, typeof(global::Atom.Network.Rpc.Message<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.PitBoardPreset>>));
            rpcMetaType40.AddSubType(10118, typeof(WcfMessageLorroRix<int, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.PitBoardPreset>>));
            wcfMessageLorroRixbase40.AddSubType(10119, typeof(WcfMsgGetAllPitBoardPresets));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllPitBoardPresets>();

            var rpcMetaType41 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceItem>>), true);
            rpcMetaType41.UseConstructor = false;
            var wcfMessageLorroRixbase41 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceItem>>), true);
            wcfMessageLorroRixbase41.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllRaceItems), true).UseConstructor = false;
            baseMetaType.AddSubType(10120, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceItem>>));
            rpcMetaType41.AddSubType(10121, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceItem>>));
            wcfMessageLorroRixbase41.AddSubType(10122, typeof(WcfMsgGetAllRaceItems));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllRaceItems>();

            var rpcMetaType42 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceMessage>>), true);
            rpcMetaType42.UseConstructor = false;
            var wcfMessageLorroRixbase42 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceMessage>>), true);
            wcfMessageLorroRixbase42.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllRaceMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10123, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceMessage>>));
            rpcMetaType42.AddSubType(10124, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.RaceMessage>>));
            wcfMessageLorroRixbase42.AddSubType(10125, typeof(WcfMsgGetAllRaceMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllRaceMessages>();

            var rpcMetaType43 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Report>>), true);
            rpcMetaType43.UseConstructor = false;
            var wcfMessageLorroRixbase43 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Report>>), true);
            wcfMessageLorroRixbase43.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10126, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Report>>));
            rpcMetaType43.AddSubType(10127, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Report>>));
            wcfMessageLorroRixbase43.AddSubType(10128, typeof(WcfMsgGetAllReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllReport>();

            var rpcMetaType44 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Session>>), true);
            rpcMetaType44.UseConstructor = false;
            var wcfMessageLorroRixbase44 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Session>>), true);
            wcfMessageLorroRixbase44.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllSessions), true).UseConstructor = false;
            baseMetaType.AddSubType(10129, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Session>>));
            rpcMetaType44.AddSubType(10130, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.Session>>));
            wcfMessageLorroRixbase44.AddSubType(10131, typeof(WcfMsgGetAllSessions));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllSessions>();

            var rpcMetaType45 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllSpeedAcs.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.SpeedAc>>), true);
            rpcMetaType45.UseConstructor = false;
            var wcfMessageLorroRixbase45 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetAllSpeedAcs.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.SpeedAc>>), true);
            wcfMessageLorroRixbase45.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllSpeedAcs), true).UseConstructor = false;
            baseMetaType.AddSubType(10132, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetAllSpeedAcs.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.SpeedAc>>));
            rpcMetaType45.AddSubType(10133, typeof(WcfMessageLorroRix<WcfMsgGetAllSpeedAcs.Arguments, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.SpeedAc>>));
            wcfMessageLorroRixbase45.AddSubType(10134, typeof(WcfMsgGetAllSpeedAcs));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllSpeedAcs>();

            var rpcMetaType46 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.TextMessage>>), true);
            rpcMetaType46.UseConstructor = false;
            var wcfMessageLorroRixbase46 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.TextMessage>>), true);
            wcfMessageLorroRixbase46.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllTextMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10135, typeof(global::Atom.Network.Rpc.Message<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.TextMessage>>));
            rpcMetaType46.AddSubType(10136, typeof(WcfMessageLorroRix<long, global::System.Collections.Generic.IEnumerable<global::LorroRix.ObjectData.TextMessage>>));
            wcfMessageLorroRixbase46.AddSubType(10137, typeof(WcfMsgGetAllTextMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllTextMessages>();

            var rpcMetaType47 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.Track[]>), true);
            // The results are a Track array. protobuf-net writes nothing for an empty array, just
            // as for a null one, so the stream cannot tell the two apart. With no constructor
            // creating an array first, both read back as null.
            rpcMetaType47.UseConstructor = false;
            var wcfMessageLorroRixbase47 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.Track[]>), true);
            wcfMessageLorroRixbase47.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllTracks), true).UseConstructor = false;
            baseMetaType.AddSubType(10138, typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.Track[]>));
            rpcMetaType47.AddSubType(10139, typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.Track[]>));
            wcfMessageLorroRixbase47.AddSubType(10140, typeof(WcfMsgGetAllTracks));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetAllTracks>();

            var rpcMetaType48 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.DataStreamConfig>), true);
            // Reading the data stream config returns the shared DataStreamConfig record under a
            // long key. Setting it goes through the nested Arguments and Results of
            // WcfMsgSetDataStreamConfig under 10213. The record itself is also prepared on its own
            // near the end of the method.
            rpcMetaType48.UseConstructor = false;
            var wcfMessageLorroRixbase48 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.DataStreamConfig>), true);
            wcfMessageLorroRixbase48.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetDataStreamConfig), true).UseConstructor = false;
            baseMetaType.AddSubType(10141, typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.DataStreamConfig>));
            rpcMetaType48.AddSubType(10142, typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.DataStreamConfig>));
            wcfMessageLorroRixbase48.AddSubType(10143, typeof(WcfMsgGetDataStreamConfig));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetDataStreamConfig>();

            // A bool argument is a distinct closed generic from the int-keyed pairs, so this one
            // also gets its own chain.
            var rpcMetaType49 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<bool, WcfMsgGetDataStreamStatus.Results>), true);
            // A bool is a one-byte varint on the wire, 0x00 or 0x01. Under protobuf-net's default
            // handling of zero values, false is not written at all.
            rpcMetaType49.UseConstructor = false;
            var wcfMessageLorroRixbase49 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<bool, WcfMsgGetDataStreamStatus.Results>), true);
            wcfMessageLorroRixbase49.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetDataStreamStatus), true).UseConstructor = false;
            baseMetaType.AddSubType(10144, typeof(global::Atom.Network.Rpc.Message<bool, WcfMsgGetDataStreamStatus.Results>));
            rpcMetaType49.AddSubType(10145, typeof(WcfMessageLorroRix<bool, WcfMsgGetDataStreamStatus.Results>));
            wcfMessageLorroRixbase49.AddSubType(10146, typeof(WcfMsgGetDataStreamStatus));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetDataStreamStatus>();

            var rpcMetaType50 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.Track>), true);
            // The result is a single Track, not a collection. A null Track is not written, while a
            // Track whose members are all at their defaults is written as an empty nested message.
            // Here the receiver does see a difference: null on one side, an instance with default
            // members on the other.
            rpcMetaType50.UseConstructor = false;
            var wcfMessageLorroRixbase50 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.Track>), true);
            wcfMessageLorroRixbase50.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetEventTrack), true).UseConstructor = false;
            baseMetaType.AddSubType(10147, typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.Track>));
            rpcMetaType50.AddSubType(10148, typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.Track>));
            wcfMessageLorroRixbase50.AddSubType(10149, typeof(WcfMsgGetEventTrack));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetEventTrack>();

            var rpcMetaType51 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetExtrapolatedLaps.Arguments, WcfMsgGetExtrapolatedLaps.Results>), true);
            rpcMetaType51.UseConstructor = false;
            var wcfMessageLorroRixbase51 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetExtrapolatedLaps.Arguments, WcfMsgGetExtrapolatedLaps.Results>), true);
            wcfMessageLorroRixbase51.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetExtrapolatedLaps), true).UseConstructor = false;
            baseMetaType.AddSubType(10150, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetExtrapolatedLaps.Arguments, WcfMsgGetExtrapolatedLaps.Results>));
            rpcMetaType51.AddSubType(10151, typeof(WcfMessageLorroRix<WcfMsgGetExtrapolatedLaps.Arguments, WcfMsgGetExtrapolatedLaps.Results>));
            wcfMessageLorroRixbase51.AddSubType(10152, typeof(WcfMsgGetExtrapolatedLaps));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetExtrapolatedLaps>();

            var rpcMetaType52 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.LorroRixConfig>), true);
            // Reading the config uses Message<int, LorroRixConfig>, and writing it uses
            // Message<LorroRixConfig, LorroRixConfig> under 10240. The two requests carry the same
            // record but have unrelated parents, so neither chain can be reached through the
            // other's numbers.
            rpcMetaType52.UseConstructor = false;
            var wcfMessageLorroRixbase52 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.LorroRixConfig>), true);
            wcfMessageLorroRixbase52.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetLorroRixConfig), true).UseConstructor = false;
            baseMetaType.AddSubType(10153, typeof(global::Atom.Network.Rpc.Message<int, global::LorroRix.ObjectData.LorroRixConfig>));
            rpcMetaType52.AddSubType(10154, typeof(WcfMessageLorroRix<int, global::LorroRix.ObjectData.LorroRixConfig>));
            wcfMessageLorroRixbase52.AddSubType(10155, typeof(WcfMsgGetLorroRixConfig));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetLorroRixConfig>();

            var rpcMetaType53 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.Report>), true);
            // Report appears twice as a result: alone here, and as the element of
            // IEnumerable<Report> under 10126. The closed generics differ, so GetReport and
            // GetAllReport have separate parents, while the Report records inside them are written
            // with one member layout.
            rpcMetaType53.UseConstructor = false;
            var wcfMessageLorroRixbase53 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.Report>), true);
            wcfMessageLorroRixbase53.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10156, typeof(global::Atom.Network.Rpc.Message<long, global::LorroRix.ObjectData.Report>));
            rpcMetaType53.AddSubType(10157, typeof(WcfMessageLorroRix<long, global::LorroRix.ObjectData.Report>));
            wcfMessageLorroRixbase53.AddSubType(10158, typeof(WcfMsgGetReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetReport>();

            var rpcMetaType54 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamSequences.Arguments, WcfMsgGetVideoStreamSequences.Results>), true);
            // The four video stream reads, numbered 10159 to 10170, each use their own nested
            // Arguments and Results. None of these chains names the VideoStream records as a type
            // argument; those records are prepared separately at the end of the method.
            rpcMetaType54.UseConstructor = false;
            var wcfMessageLorroRixbase54 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamSequences.Arguments, WcfMsgGetVideoStreamSequences.Results>), true);
            wcfMessageLorroRixbase54.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetVideoStreamSequences), true).UseConstructor = false;
            baseMetaType.AddSubType(10159, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamSequences.Arguments, WcfMsgGetVideoStreamSequences.Results>));
            rpcMetaType54.AddSubType(10160, typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamSequences.Arguments, WcfMsgGetVideoStreamSequences.Results>));
            wcfMessageLorroRixbase54.AddSubType(10161, typeof(WcfMsgGetVideoStreamSequences));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetVideoStreamSequences>();

            var rpcMetaType55 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamServiceInfo.Arguments, WcfMsgGetVideoStreamServiceInfo.Results>), true);
            rpcMetaType55.UseConstructor = false;
            var wcfMessageLorroRixbase55 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamServiceInfo.Arguments, WcfMsgGetVideoStreamServiceInfo.Results>), true);
            wcfMessageLorroRixbase55.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetVideoStreamServiceInfo), true).UseConstructor = false;
            baseMetaType.AddSubType(10162, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamServiceInfo.Arguments, WcfMsgGetVideoStreamServiceInfo.Results>));
            rpcMetaType55.AddSubType(10163, typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamServiceInfo.Arguments, WcfMsgGetVideoStreamServiceInfo.Results>));
            wcfMessageLorroRixbase55.AddSubType(10164, typeof(WcfMsgGetVideoStreamServiceInfo));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetVideoStreamServiceInfo>();

            var rpcMetaType56 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamStatus.Arguments, WcfMsgGetVideoStreamStatus.Results>), true);
            rpcMetaType56.UseConstructor = false;
            var wcfMessageLorroRixbase56 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamStatus.Arguments, WcfMsgGetVideoStreamStatus.Results>), true);
            wcfMessageLorroRixbase56.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetVideoStreamStatus), true).UseConstructor = false;
            baseMetaType.AddSubType(10165, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamStatus.Arguments, WcfMsgGetVideoStreamStatus.Results>));
            rpcMetaType56.AddSubType(10166, typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamStatus.Arguments, WcfMsgGetVideoStreamStatus.Results>));
            wcfMessageLorroRixbase56.AddSubType(10167, typeof(WcfMsgGetVideoStreamStatus));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetVideoStreamStatus>();

            var rpcMetaType57 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamUpdatedStatus.Arguments, WcfMsgGetVideoStreamUpdatedStatus.Results>), true);
            rpcMetaType57.UseConstructor = false;
            var wcfMessageLorroRixbase57 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamUpdatedStatus.Arguments, WcfMsgGetVideoStreamUpdatedStatus.Results>), true);
            wcfMessageLorroRixbase57.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgGetVideoStreamUpdatedStatus), true).UseConstructor = false;
            baseMetaType.AddSubType(10168, typeof(global::Atom.Network.Rpc.Message<WcfMsgGetVideoStreamUpdatedStatus.Arguments, WcfMsgGetVideoStreamUpdatedStatus.Results>));
            rpcMetaType57.AddSubType(10169, typeof(WcfMessageLorroRix<WcfMsgGetVideoStreamUpdatedStatus.Arguments, WcfMsgGetVideoStreamUpdatedStatus.Results>));
            wcfMessageLorroRixbase57.AddSubType(10170, typeof(WcfMsgGetVideoStreamUpdatedStatus));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgGetVideoStreamUpdatedStatus>();

            var rpcMetaType58 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgImportEvent.Arguments, WcfMsgImportEvent.Results>), true);
            rpcMetaType58.UseConstructor = false;
            var wcfMessageLorroRixbase58 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgImportEvent.Arguments, WcfMsgImportEvent.Results>), true);
            wcfMessageLorroRixbase58.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgImportEvent), true).UseConstructor = false;
            baseMetaType.AddSubType(10171, typeof(global::Atom.Network.Rpc.Message<WcfMsgImportEvent.Arguments, WcfMsgImportEvent.Results>));
            rpcMetaType58.AddSubType(10172, typeof(WcfMessageLorroRix<WcfMsgImportEvent.Arguments, WcfMsgImportEvent.Results>));
            wcfMessageLorroRixbase58.AddSubType(10173, typeof(WcfMsgImportEvent));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgImportEvent>();

            var rpcMetaType59 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgImportTimingReport.Arguments, WcfMsgImportTimingReport.Results>), true);
            rpcMetaType59.UseConstructor = false;
            var wcfMessageLorroRixbase59 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgImportTimingReport.Arguments, WcfMsgImportTimingReport.Results>), true);
            wcfMessageLorroRixbase59.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgImportTimingReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10174, typeof(global::Atom.Network.Rpc.Message<WcfMsgImportTimingReport.Arguments, WcfMsgImportTimingReport.Results>));
            rpcMetaType59.AddSubType(10175, typeof(WcfMessageLorroRix<WcfMsgImportTimingReport.Arguments, WcfMsgImportTimingReport.Results>));
            wcfMessageLorroRixbase59.AddSubType(10176, typeof(WcfMsgImportTimingReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgImportTimingReport>();

            var rpcMetaType60 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgLoadEventsFromDbFile.Arguments, WcfMsgLoadEventsFromDbFile.Results>), true);
            rpcMetaType60.UseConstructor = false;
            var wcfMessageLorroRixbase60 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgLoadEventsFromDbFile.Arguments, WcfMsgLoadEventsFromDbFile.Results>), true);
            wcfMessageLorroRixbase60.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgLoadEventsFromDbFile), true).UseConstructor = false;
            baseMetaType.AddSubType(10177, typeof(global::Atom.Network.Rpc.Message<WcfMsgLoadEventsFromDbFile.Arguments, WcfMsgLoadEventsFromDbFile.Results>));
            rpcMetaType60.AddSubType(10178, typeof(WcfMessageLorroRix<WcfMsgLoadEventsFromDbFile.Arguments, WcfMsgLoadEventsFromDbFile.Results>));
            wcfMessageLorroRixbase60.AddSubType(10179, typeof(WcfMsgLoadEventsFromDbFile));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgLoadEventsFromDbFile>();

            var rpcMetaType61 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgRenameReport.Arguments, WcfMsgRenameReport.Results>), true);
            rpcMetaType61.UseConstructor = false;
            var wcfMessageLorroRixbase61 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgRenameReport.Arguments, WcfMsgRenameReport.Results>), true);
            wcfMessageLorroRixbase61.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgRenameReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10180, typeof(global::Atom.Network.Rpc.Message<WcfMsgRenameReport.Arguments, WcfMsgRenameReport.Results>));
            rpcMetaType61.AddSubType(10181, typeof(WcfMessageLorroRix<WcfMsgRenameReport.Arguments, WcfMsgRenameReport.Results>));
            wcfMessageLorroRixbase61.AddSubType(10182, typeof(WcfMsgRenameReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgRenameReport>();

            var rpcMetaType62 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, WcfMsgRestartMediaRecordServer.Results>), true);
            // RestartMediaRecordServer and SendGps both take an int and return their own nested
            // Results. Because the Results types differ, Message<int,
            // WcfMsgRestartMediaRecordServer.Results> and Message<int, WcfMsgSendGps.Results> are
            // distinct, and each request keeps its own chain.
            rpcMetaType62.UseConstructor = false;
            var wcfMessageLorroRixbase62 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, WcfMsgRestartMediaRecordServer.Results>), true);
            wcfMessageLorroRixbase62.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgRestartMediaRecordServer), true).UseConstructor = false;
            baseMetaType.AddSubType(10183, typeof(global::Atom.Network.Rpc.Message<int, WcfMsgRestartMediaRecordServer.Results>));
            rpcMetaType62.AddSubType(10184, typeof(WcfMessageLorroRix<int, WcfMsgRestartMediaRecordServer.Results>));
            wcfMessageLorroRixbase62.AddSubType(10185, typeof(WcfMsgRestartMediaRecordServer));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgRestartMediaRecordServer>();

            var rpcMetaType63 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSendExtrapolationToAll.Arguments, WcfMsgSendExtrapolationToAll.Results>), true);
            rpcMetaType63.UseConstructor = false;
            var wcfMessageLorroRixbase63 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSendExtrapolationToAll.Arguments, WcfMsgSendExtrapolationToAll.Results>), true);
            wcfMessageLorroRixbase63.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSendExtrapolationToAll), true).UseConstructor = false;
            baseMetaType.AddSubType(10186, typeof(global::Atom.Network.Rpc.Message<WcfMsgSendExtrapolationToAll.Arguments, WcfMsgSendExtrapolationToAll.Results>));
            rpcMetaType63.AddSubType(10187, typeof(WcfMessageLorroRix<WcfMsgSendExtrapolationToAll.Arguments, WcfMsgSendExtrapolationToAll.Results>));
            wcfMessageLorroRixbase63.AddSubType(10188, typeof(WcfMsgSendExtrapolationToAll));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSendExtrapolationToAll>();

            var rpcMetaType64 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<int, WcfMsgSendGps.Results>), true);
            rpcMetaType64.UseConstructor = false;
            var wcfMessageLorroRixbase64 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, WcfMsgSendGps.Results>), true);
            wcfMessageLorroRixbase64.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSendGps), true).UseConstructor = false;
            baseMetaType.AddSubType(10189, typeof(global::Atom.Network.Rpc.Message<int, WcfMsgSendGps.Results>));
            rpcMetaType64.AddSubType(10190, typeof(WcfMessageLorroRix<int, WcfMsgSendGps.Results>));
            wcfMessageLorroRixbase64.AddSubType(10191, typeof(WcfMsgSendGps));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSendGps>();

            var rpcMetaType65 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetAutoSession.Arguments, WcfMsgSetAutoSession.Results>), true);
            // From SetAutoSession to the end of the blocks, every request uses nested Arguments
            // and Results types, except SetLorroRixConfig, which passes its record in both
            // positions.
            rpcMetaType65.UseConstructor = false;
            var wcfMessageLorroRixbase65 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetAutoSession.Arguments, WcfMsgSetAutoSession.Results>), true);
            wcfMessageLorroRixbase65.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetAutoSession), true).UseConstructor = false;
            baseMetaType.AddSubType(10192, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetAutoSession.Arguments, WcfMsgSetAutoSession.Results>));
            rpcMetaType65.AddSubType(10193, typeof(WcfMessageLorroRix<WcfMsgSetAutoSession.Arguments, WcfMsgSetAutoSession.Results>));
            wcfMessageLorroRixbase65.AddSubType(10194, typeof(WcfMsgSetAutoSession));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetAutoSession>();

            var rpcMetaType66 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCars.Arguments, WcfMsgSetCars.Results>), true);
            rpcMetaType66.UseConstructor = false;
            var wcfMessageLorroRixbase66 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetCars.Arguments, WcfMsgSetCars.Results>), true);
            wcfMessageLorroRixbase66.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetCars), true).UseConstructor = false;
            baseMetaType.AddSubType(10195, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCars.Arguments, WcfMsgSetCars.Results>));
            rpcMetaType66.AddSubType(10196, typeof(WcfMessageLorroRix<WcfMsgSetCars.Arguments, WcfMsgSetCars.Results>));
            // Block N lines up with entry N − 1 of KnownTypesList and with attribute number 99 + N
            // in protoInclude. For this block N = 66: the leaf number 10000 + 3 × 65 + 2 = 10197,
            // list index 65 and attribute number 165 all name WcfMsgSetCars. A request inserted in
            // the middle of the blocks would shift that alignment for every block after it.
            wcfMessageLorroRixbase66.AddSubType(10197, typeof(WcfMsgSetCars));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetCars>();

            var rpcMetaType67 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCarsPitPositionSubTask.Arguments, WcfMsgSetCarsPitPositionSubTask.Results>), true);
            rpcMetaType67.UseConstructor = false;
            var wcfMessageLorroRixbase67 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetCarsPitPositionSubTask.Arguments, WcfMsgSetCarsPitPositionSubTask.Results>), true);
            wcfMessageLorroRixbase67.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetCarsPitPositionSubTask), true).UseConstructor = false;
            baseMetaType.AddSubType(10198, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCarsPitPositionSubTask.Arguments, WcfMsgSetCarsPitPositionSubTask.Results>));
            rpcMetaType67.AddSubType(10199, typeof(WcfMessageLorroRix<WcfMsgSetCarsPitPositionSubTask.Arguments, WcfMsgSetCarsPitPositionSubTask.Results>));
            wcfMessageLorroRixbase67.AddSubType(10200, typeof(WcfMsgSetCarsPitPositionSubTask));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetCarsPitPositionSubTask>();

            var rpcMetaType68 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetClass.Arguments, WcfMsgSetClass.Results>), true);
            rpcMetaType68.UseConstructor = false;
            var wcfMessageLorroRixbase68 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetClass.Arguments, WcfMsgSetClass.Results>), true);
            wcfMessageLorroRixbase68.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetClass), true).UseConstructor = false;
            baseMetaType.AddSubType(10201, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetClass.Arguments, WcfMsgSetClass.Results>));
            rpcMetaType68.AddSubType(10202, typeof(WcfMessageLorroRix<WcfMsgSetClass.Arguments, WcfMsgSetClass.Results>));
            wcfMessageLorroRixbase68.AddSubType(10203, typeof(WcfMsgSetClass));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetClass>();

            var rpcMetaType69 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomFields.Arguments, WcfMsgSetCustomFields.Results>), true);
            rpcMetaType69.UseConstructor = false;
            var wcfMessageLorroRixbase69 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetCustomFields.Arguments, WcfMsgSetCustomFields.Results>), true);
            wcfMessageLorroRixbase69.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetCustomFields), true).UseConstructor = false;
            baseMetaType.AddSubType(10204, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomFields.Arguments, WcfMsgSetCustomFields.Results>));
            rpcMetaType69.AddSubType(10205, typeof(WcfMessageLorroRix<WcfMsgSetCustomFields.Arguments, WcfMsgSetCustomFields.Results>));
            wcfMessageLorroRixbase69.AddSubType(10206, typeof(WcfMsgSetCustomFields));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetCustomFields>();

            var rpcMetaType70 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomValues.Arguments, WcfMsgSetCustomValues.Results>), true);
            rpcMetaType70.UseConstructor = false;
            var wcfMessageLorroRixbase70 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetCustomValues.Arguments, WcfMsgSetCustomValues.Results>), true);
            wcfMessageLorroRixbase70.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetCustomValues), true).UseConstructor = false;
            baseMetaType.AddSubType(10207, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomValues.Arguments, WcfMsgSetCustomValues.Results>));
            rpcMetaType70.AddSubType(10208, typeof(WcfMessageLorroRix<WcfMsgSetCustomValues.Arguments, WcfMsgSetCustomValues.Results>));
            wcfMessageLorroRixbase70.AddSubType(10209, typeof(WcfMsgSetCustomValues));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetCustomValues>();

            var rpcMetaType71 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomViews.Arguments, WcfMsgSetCustomViews.Results>), true);
            rpcMetaType71.UseConstructor = false;
            var wcfMessageLorroRixbase71 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetCustomViews.Arguments, WcfMsgSetCustomViews.Results>), true);
            wcfMessageLorroRixbase71.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetCustomViews), true).UseConstructor = false;
            baseMetaType.AddSubType(10210, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetCustomViews.Arguments, WcfMsgSetCustomViews.Results>));
            rpcMetaType71.AddSubType(10211, typeof(WcfMessageLorroRix<WcfMsgSetCustomViews.Arguments, WcfMsgSetCustomViews.Results>));
            wcfMessageLorroRixbase71.AddSubType(10212, typeof(WcfMsgSetCustomViews));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetCustomViews>();

            var rpcMetaType72 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetDataStreamConfig.Arguments, WcfMsgSetDataStreamConfig.Results>), true);
            rpcMetaType72.UseConstructor = false;
            var wcfMessageLorroRixbase72 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetDataStreamConfig.Arguments, WcfMsgSetDataStreamConfig.Results>), true);
            wcfMessageLorroRixbase72.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetDataStreamConfig), true).UseConstructor = false;
            baseMetaType.AddSubType(10213, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetDataStreamConfig.Arguments, WcfMsgSetDataStreamConfig.Results>));
            rpcMetaType72.AddSubType(10214, typeof(WcfMessageLorroRix<WcfMsgSetDataStreamConfig.Arguments, WcfMsgSetDataStreamConfig.Results>));
            wcfMessageLorroRixbase72.AddSubType(10215, typeof(WcfMsgSetDataStreamConfig));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetDataStreamConfig>();

            var rpcMetaType73 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetDrivers.Arguments, WcfMsgSetDrivers.Results>), true);
            rpcMetaType73.UseConstructor = false;
            var wcfMessageLorroRixbase73 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetDrivers.Arguments, WcfMsgSetDrivers.Results>), true);
            wcfMessageLorroRixbase73.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetDrivers), true).UseConstructor = false;
            baseMetaType.AddSubType(10216, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetDrivers.Arguments, WcfMsgSetDrivers.Results>));
            rpcMetaType73.AddSubType(10217, typeof(WcfMessageLorroRix<WcfMsgSetDrivers.Arguments, WcfMsgSetDrivers.Results>));
            wcfMessageLorroRixbase73.AddSubType(10218, typeof(WcfMsgSetDrivers));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetDrivers>();

            var rpcMetaType74 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetEvent.Arguments, WcfMsgSetEvent.Results>), true);
            rpcMetaType74.UseConstructor = false;
            var wcfMessageLorroRixbase74 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetEvent.Arguments, WcfMsgSetEvent.Results>), true);
            wcfMessageLorroRixbase74.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetEvent), true).UseConstructor = false;
            baseMetaType.AddSubType(10219, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetEvent.Arguments, WcfMsgSetEvent.Results>));
            rpcMetaType74.AddSubType(10220, typeof(WcfMessageLorroRix<WcfMsgSetEvent.Arguments, WcfMsgSetEvent.Results>));
            wcfMessageLorroRixbase74.AddSubType(10221, typeof(WcfMsgSetEvent));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetEvent>();

            var rpcMetaType75 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetGpsLivePosition.Arguments, WcfMsgSetGpsLivePosition.Results>), true);
            rpcMetaType75.UseConstructor = false;
            var wcfMessageLorroRixbase75 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetGpsLivePosition.Arguments, WcfMsgSetGpsLivePosition.Results>), true);
            wcfMessageLorroRixbase75.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetGpsLivePosition), true).UseConstructor = false;
            baseMetaType.AddSubType(10222, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetGpsLivePosition.Arguments, WcfMsgSetGpsLivePosition.Results>));
            rpcMetaType75.AddSubType(10223, typeof(WcfMessageLorroRix<WcfMsgSetGpsLivePosition.Arguments, WcfMsgSetGpsLivePosition.Results>));
            wcfMessageLorroRixbase75.AddSubType(10224, typeof(WcfMsgSetGpsLivePosition));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetGpsLivePosition>();

            var rpcMetaType76 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetInOutTimes.Arguments, WcfMsgSetInOutTimes.Results>), true);
            rpcMetaType76.UseConstructor = false;
            var wcfMessageLorroRixbase76 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetInOutTimes.Arguments, WcfMsgSetInOutTimes.Results>), true);
            wcfMessageLorroRixbase76.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetInOutTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10225, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetInOutTimes.Arguments, WcfMsgSetInOutTimes.Results>));
            rpcMetaType76.AddSubType(10226, typeof(WcfMessageLorroRix<WcfMsgSetInOutTimes.Arguments, WcfMsgSetInOutTimes.Results>));
            wcfMessageLorroRixbase76.AddSubType(10227, typeof(WcfMsgSetInOutTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetInOutTimes>();

            var rpcMetaType77 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetInterTimes.Arguments, WcfMsgSetInterTimes.Results>), true);
            rpcMetaType77.UseConstructor = false;
            var wcfMessageLorroRixbase77 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetInterTimes.Arguments, WcfMsgSetInterTimes.Results>), true);
            wcfMessageLorroRixbase77.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetInterTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10228, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetInterTimes.Arguments, WcfMsgSetInterTimes.Results>));
            rpcMetaType77.AddSubType(10229, typeof(WcfMessageLorroRix<WcfMsgSetInterTimes.Arguments, WcfMsgSetInterTimes.Results>));
            // No type name is compared on the wire. A peer whose model attaches 10230 to a
            // different class would build that class from the bytes sent for WcfMsgSetInterTimes,
            // matching members by field number alone.
            wcfMessageLorroRixbase77.AddSubType(10230, typeof(WcfMsgSetInterTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetInterTimes>();

            var rpcMetaType78 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetLapTimes.Arguments, WcfMsgSetLapTimes.Results>), true);
            rpcMetaType78.UseConstructor = false;
            var wcfMessageLorroRixbase78 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetLapTimes.Arguments, WcfMsgSetLapTimes.Results>), true);
            wcfMessageLorroRixbase78.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetLapTimes), true).UseConstructor = false;
            baseMetaType.AddSubType(10231, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetLapTimes.Arguments, WcfMsgSetLapTimes.Results>));
            rpcMetaType78.AddSubType(10232, typeof(WcfMessageLorroRix<WcfMsgSetLapTimes.Arguments, WcfMsgSetLapTimes.Results>));
            wcfMessageLorroRixbase78.AddSubType(10233, typeof(WcfMsgSetLapTimes));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetLapTimes>();

            var rpcMetaType79 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetMediaRecordInfos.Arguments, WcfMsgSetMediaRecordInfos.Results>), true);
            rpcMetaType79.UseConstructor = false;
            var wcfMessageLorroRixbase79 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetMediaRecordInfos.Arguments, WcfMsgSetMediaRecordInfos.Results>), true);
            wcfMessageLorroRixbase79.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetMediaRecordInfos), true).UseConstructor = false;
            baseMetaType.AddSubType(10234, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetMediaRecordInfos.Arguments, WcfMsgSetMediaRecordInfos.Results>));
            rpcMetaType79.AddSubType(10235, typeof(WcfMessageLorroRix<WcfMsgSetMediaRecordInfos.Arguments, WcfMsgSetMediaRecordInfos.Results>));
            wcfMessageLorroRixbase79.AddSubType(10236, typeof(WcfMsgSetMediaRecordInfos));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetMediaRecordInfos>();

            var rpcMetaType80 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetPitBoardPresets.Arguments, WcfMsgSetPitBoardPresets.Results>), true);
            rpcMetaType80.UseConstructor = false;
            var wcfMessageLorroRixbase80 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetPitBoardPresets.Arguments, WcfMsgSetPitBoardPresets.Results>), true);
            wcfMessageLorroRixbase80.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetPitBoardPresets), true).UseConstructor = false;
            baseMetaType.AddSubType(10237, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetPitBoardPresets.Arguments, WcfMsgSetPitBoardPresets.Results>));
            rpcMetaType80.AddSubType(10238, typeof(WcfMessageLorroRix<WcfMsgSetPitBoardPresets.Arguments, WcfMsgSetPitBoardPresets.Results>));
            wcfMessageLorroRixbase80.AddSubType(10239, typeof(WcfMsgSetPitBoardPresets));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetPitBoardPresets>();

            // The same record is used as argument and result here. It is still registered only
            // once, as one closed generic.
            var rpcMetaType81 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<global::LorroRix.ObjectData.LorroRixConfig, global::LorroRix.ObjectData.LorroRixConfig>), true);
            rpcMetaType81.UseConstructor = false;
            var wcfMessageLorroRixbase81 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<global::LorroRix.ObjectData.LorroRixConfig, global::LorroRix.ObjectData.LorroRixConfig>), true);
            wcfMessageLorroRixbase81.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetLorroRixConfig), true).UseConstructor = false;
            baseMetaType.AddSubType(10240, typeof(global::Atom.Network.Rpc.Message<global::LorroRix.ObjectData.LorroRixConfig, global::LorroRix.ObjectData.LorroRixConfig>));
            rpcMetaType81.AddSubType(10241, typeof(WcfMessageLorroRix<global::LorroRix.ObjectData.LorroRixConfig, global::LorroRix.ObjectData.LorroRixConfig>));
            wcfMessageLorroRixbase81.AddSubType(10242, typeof(WcfMsgSetLorroRixConfig));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetLorroRixConfig>();

            var rpcMetaType82 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetRaceItems.Arguments, WcfMsgSetRaceItems.Results>), true);
            rpcMetaType82.UseConstructor = false;
            var wcfMessageLorroRixbase82 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetRaceItems.Arguments, WcfMsgSetRaceItems.Results>), true);
            wcfMessageLorroRixbase82.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetRaceItems), true).UseConstructor = false;
            baseMetaType.AddSubType(10243, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetRaceItems.Arguments, WcfMsgSetRaceItems.Results>));
            rpcMetaType82.AddSubType(10244, typeof(WcfMessageLorroRix<WcfMsgSetRaceItems.Arguments, WcfMsgSetRaceItems.Results>));
            wcfMessageLorroRixbase82.AddSubType(10245, typeof(WcfMsgSetRaceItems));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetRaceItems>();

            var rpcMetaType83 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetRaceMessages.Arguments, WcfMsgSetRaceMessages.Results>), true);
            rpcMetaType83.UseConstructor = false;
            var wcfMessageLorroRixbase83 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetRaceMessages.Arguments, WcfMsgSetRaceMessages.Results>), true);
            wcfMessageLorroRixbase83.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetRaceMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10246, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetRaceMessages.Arguments, WcfMsgSetRaceMessages.Results>));
            rpcMetaType83.AddSubType(10247, typeof(WcfMessageLorroRix<WcfMsgSetRaceMessages.Arguments, WcfMsgSetRaceMessages.Results>));
            wcfMessageLorroRixbase83.AddSubType(10248, typeof(WcfMsgSetRaceMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetRaceMessages>();

            var rpcMetaType84 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetReplayerLogs.Arguments, WcfMsgSetReplayerLogs.Results>), true);
            rpcMetaType84.UseConstructor = false;
            var wcfMessageLorroRixbase84 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetReplayerLogs.Arguments, WcfMsgSetReplayerLogs.Results>), true);
            wcfMessageLorroRixbase84.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetReplayerLogs), true).UseConstructor = false;
            baseMetaType.AddSubType(10249, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetReplayerLogs.Arguments, WcfMsgSetReplayerLogs.Results>));
            rpcMetaType84.AddSubType(10250, typeof(WcfMessageLorroRix<WcfMsgSetReplayerLogs.Arguments, WcfMsgSetReplayerLogs.Results>));
            wcfMessageLorroRixbase84.AddSubType(10251, typeof(WcfMsgSetReplayerLogs));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetReplayerLogs>();

            var rpcMetaType85 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>), true);
            rpcMetaType85.UseConstructor = false;
            var wcfMessageLorroRixbase85 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>), true);
            wcfMessageLorroRixbase85.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetReport), true).UseConstructor = false;
            baseMetaType.AddSubType(10252, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>));
            rpcMetaType85.AddSubType(10253, typeof(WcfMessageLorroRix<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>));
            wcfMessageLorroRixbase85.AddSubType(10254, typeof(WcfMsgSetReport));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetReport>();

            var rpcMetaType86 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetSession.Arguments, WcfMsgSetSession.Results>), true);
            rpcMetaType86.UseConstructor = false;
            var wcfMessageLorroRixbase86 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetSession.Arguments, WcfMsgSetSession.Results>), true);
            wcfMessageLorroRixbase86.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetSession), true).UseConstructor = false;
            baseMetaType.AddSubType(10255, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetSession.Arguments, WcfMsgSetSession.Results>));
            rpcMetaType86.AddSubType(10256, typeof(WcfMessageLorroRix<WcfMsgSetSession.Arguments, WcfMsgSetSession.Results>));
            wcfMessageLorroRixbase86.AddSubType(10257, typeof(WcfMsgSetSession));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetSession>();

            var rpcMetaType87 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetSpeedAcs.Arguments, WcfMsgSetSpeedAcs.Results>), true);
            rpcMetaType87.UseConstructor = false;
            var wcfMessageLorroRixbase87 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetSpeedAcs.Arguments, WcfMsgSetSpeedAcs.Results>), true);
            wcfMessageLorroRixbase87.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetSpeedAcs), true).UseConstructor = false;
            baseMetaType.AddSubType(10258, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetSpeedAcs.Arguments, WcfMsgSetSpeedAcs.Results>));
            rpcMetaType87.AddSubType(10259, typeof(WcfMessageLorroRix<WcfMsgSetSpeedAcs.Arguments, WcfMsgSetSpeedAcs.Results>));
            wcfMessageLorroRixbase87.AddSubType(10260, typeof(WcfMsgSetSpeedAcs));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetSpeedAcs>();

            var rpcMetaType88 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetTextMessages.Arguments, WcfMsgSetTextMessages.Results>), true);
            rpcMetaType88.UseConstructor = false;
            var wcfMessageLorroRixbase88 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetTextMessages.Arguments, WcfMsgSetTextMessages.Results>), true);
            wcfMessageLorroRixbase88.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetTextMessages), true).UseConstructor = false;
            baseMetaType.AddSubType(10261, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetTextMessages.Arguments, WcfMsgSetTextMessages.Results>));
            rpcMetaType88.AddSubType(10262, typeof(WcfMessageLorroRix<WcfMsgSetTextMessages.Arguments, WcfMsgSetTextMessages.Results>));
            wcfMessageLorroRixbase88.AddSubType(10263, typeof(WcfMsgSetTextMessages));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetTextMessages>();

            var rpcMetaType89 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>), true);
            rpcMetaType89.UseConstructor = false;
            var wcfMessageLorroRixbase89 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>), true);
            wcfMessageLorroRixbase89.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgSetTracks), true).UseConstructor = false;
            baseMetaType.AddSubType(10264, typeof(global::Atom.Network.Rpc.Message<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>));
            rpcMetaType89.AddSubType(10265, typeof(WcfMessageLorroRix<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>));
            wcfMessageLorroRixbase89.AddSubType(10266, typeof(WcfMsgSetTracks));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgSetTracks>();

            var rpcMetaType90 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgStartAudioStreamAnalysis.Arguments, WcfMsgStartAudioStreamAnalysis.Results>), true);
            rpcMetaType90.UseConstructor = false;
            var wcfMessageLorroRixbase90 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgStartAudioStreamAnalysis.Arguments, WcfMsgStartAudioStreamAnalysis.Results>), true);
            wcfMessageLorroRixbase90.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgStartAudioStreamAnalysis), true).UseConstructor = false;
            baseMetaType.AddSubType(10267, typeof(global::Atom.Network.Rpc.Message<WcfMsgStartAudioStreamAnalysis.Arguments, WcfMsgStartAudioStreamAnalysis.Results>));
            rpcMetaType90.AddSubType(10268, typeof(WcfMessageLorroRix<WcfMsgStartAudioStreamAnalysis.Arguments, WcfMsgStartAudioStreamAnalysis.Results>));
            wcfMessageLorroRixbase90.AddSubType(10269, typeof(WcfMsgStartAudioStreamAnalysis));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgStartAudioStreamAnalysis>();

            var rpcMetaType91 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgStartStopDataStream.Arguments, WcfMsgStartStopDataStream.Results>), true);
            rpcMetaType91.UseConstructor = false;
            var wcfMessageLorroRixbase91 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgStartStopDataStream.Arguments, WcfMsgStartStopDataStream.Results>), true);
            wcfMessageLorroRixbase91.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgStartStopDataStream), true).UseConstructor = false;
            baseMetaType.AddSubType(10270, typeof(global::Atom.Network.Rpc.Message<WcfMsgStartStopDataStream.Arguments, WcfMsgStartStopDataStream.Results>));
            rpcMetaType91.AddSubType(10271, typeof(WcfMessageLorroRix<WcfMsgStartStopDataStream.Arguments, WcfMsgStartStopDataStream.Results>));
            wcfMessageLorroRixbase91.AddSubType(10272, typeof(WcfMsgStartStopDataStream));
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgStartStopDataStream>();

            var rpcMetaType92 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(global::Atom.Network.Rpc.Message<WcfMsgStartStopVideoStream.Arguments, WcfMsgStartStopVideoStream.Results>), true);
            rpcMetaType92.UseConstructor = false;
            var wcfMessageLorroRixbase92 = ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<WcfMsgStartStopVideoStream.Arguments, WcfMsgStartStopVideoStream.Results>), true);
            wcfMessageLorroRixbase92.UseConstructor = false;
            ProtoBuf.Meta.RuntimeTypeModel.Default.Add(typeof(WcfMsgStartStopVideoStream), true).UseConstructor = false;
            baseMetaType.AddSubType(10273, typeof(global::Atom.Network.Rpc.Message<WcfMsgStartStopVideoStream.Arguments, WcfMsgStartStopVideoStream.Results>));
            rpcMetaType92.AddSubType(10274, typeof(WcfMessageLorroRix<WcfMsgStartStopVideoStream.Arguments, WcfMsgStartStopVideoStream.Results>));
            wcfMessageLorroRixbase92.AddSubType(10275, typeof(WcfMsgStartStopVideoStream));
            // The last block ends at 10275. A new triple starting at 10276 leaves room for about
            // 2908 more requests, (19000 − 10276) / 3, before reaching 19000 to 19999, the range
            // the Protocol Buffers specification reserves. The absolute ceiling for any field
            // number is 536870911.
            ProtoBuf.Serializer.PrepareSerializer<WcfMsgStartStopVideoStream>();

            // These records travel inside the message payloads, not as sub-types of IMessage.
            // Preparing them here builds their serializers during startup as well. A record type
            // added to a message later should be added to this list too.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Car>();
            // PrepareSerializer also works on a type that no Add call in this method registered.
            // By default the model adds a type it has not yet seen when first asked for it, using
            // the type's attributes. Some of these records may already have been added while the
            // request serializers above were built.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Class>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.ClientInfoList>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.CustomField>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.CustomValue>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.CustomView>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DataStreamConfig>();
            // None of the Display types appears as a type argument of any chain above. This is the
            // only place the method names them, so their serializers are built during startup even
            // though no request lists them directly.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DisplayFieldInformation>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DisplayFixedFieldInformation>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DisplayImageInformation>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DisplayItemInformation>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.DisplayLabelInformation>();
            // Driver, Event and several neighbouring records are also element types of IEnumerable
            // results in the chains above. Here each of them is prepared as a type of its own,
            // separate from the requests that carry it.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Driver>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Event>();
            // Gps, GpsInfo and GpsLight are separate types with separate serializers. protobuf-net
            // does not convert one into another, so the type a member declares decides which
            // layout is written and read.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Gps>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.GpsInfo>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.GpsLight>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.InOutTime>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.InterTime>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.LapTime>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.LoopTimeInfo>();
            // MediaRecordInfo is also the element type of the results under 10114. MediaRecordFile
            // and MediaRecordLog appear nowhere else in this method.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.MediaRecordFile>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.MediaRecordInfo>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.MediaRecordLog>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.PitBoardPreset>();
            // ClientInfoList, prepared above, is the result type of the chains under 10069 and
            // 10081. LorroRixClientInfo is named only here.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.LorroRixClientInfo>();
            // LorroRixConfig serves three positions: the result under 10153, and both type
            // arguments under 10240. It is one CLR type with one MetaType, so a single prepared
            // serializer covers all three.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.LorroRixConfig>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.RaceItem>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.RaceMessage>();
            // Report appears both as a single result under 10156 and as the element of
            // IEnumerable<Report> under 10126. A Report is written with the same member layout in
            // either place.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Report>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Session>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.SpeedAc>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.TextMessage>();
            // Track appears as an array under 10138 and as a single result under 10147.
            // TrackSection is not a type argument of any chain, and it is prepared right after
            // Track.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Track>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.TrackSection>();
            // The VideoStream records are not type arguments of any chain. The video stream
            // requests carry nested Arguments and Results instead, so this list is the only place
            // in the method that names these records.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.VideoStream>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.VideoStreamSequence>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.VideoStreamServiceInfo>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.VideoStreamStatusInfo>();
            // The Calculation records come from a sub-namespace and are prepared like the others.
            // No AddSubType call in this method involves them, so any sub-type links among them
            // come only from what protobuf-net reads from their declarations when it adds them.
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Calculation.Lap>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Calculation.LapCompleted>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Calculation.LapExtrapolated>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Calculation.LapReal>();
            ProtoBuf.Serializer.PrepareSerializer<global::LorroRix.ObjectData.Calculation.PitInfoExtrapolated>();
            // These come from the shared networking and core libraries rather than this project.
            // They are prepared here because the messages above carry them.
            ProtoBuf.Serializer.PrepareSerializer<global::Atom.Core.CoupleGuidText>();
            // List<Guid> is a different CLR type from the Guid[] argument under 10069. Both are
            // written as a repeated field of the same nested Guid message, so they agree at the
            // protobuf level.
            ProtoBuf.Serializer.PrepareSerializer<global::System.Collections.Generic.List<global::System.Guid>>();
            // StreamingMessageResult is the result type of the chain under 5000. It is not passed
            // to Add anywhere in this method, so this call is where its serializer is requested.
            // It is also one of the two non-request entries in KnownTypesList.
            ProtoBuf.Serializer.PrepareSerializer<global::Atom.Network.Rpc.StreamingMessageResult>();
            // MessageRaw sits only two levels below IMessage: field 5000 leads to Message<int,
            // StreamingMessageResult>, and 5001 inside it leads to MessageRaw. Every request chain
            // is three levels deep. MessageRaw was already added with UseConstructor off near the
            // top of the method, and this call only builds its serializer.
            ProtoBuf.Serializer.PrepareSerializer<global::Atom.Network.Rpc.MessageRaw>();
        }

        /// <summary>
        /// This list holds the concrete message types, plus StreamingMessageResult and MessageRaw.
        /// The generic Message and WcfMessageLorroRix layers are not included. It is a public
        /// static field that can be changed, so any code that adds to it also changes what other
        /// readers see.
        /// </summary>
        public static List<Type> KnownTypesList = new List<Type>()
        {typeof(WcfMsgClearAllExtrapolatedLaps), typeof(WcfMsgCopyEvent), typeof(WcfMsgCopySession), typeof(WcfMsgDatabaseChanging), typeof(WcfMsgDeleteCars), typeof(WcfMsgDeleteClass), typeof(WcfMsgDeleteCustomFields), typeof(WcfMsgDeleteCustomValues), typeof(WcfMsgDeleteCustomViews), typeof(WcfMsgDeleteDrivers), typeof(WcfMsgDeleteEvent), typeof(WcfMsgDeleteInOutTimes), typeof(WcfMsgDeleteInterTimes), typeof(WcfMsgDeleteLapTimes), typeof(WcfMsgDeleteMediaRecordInfos), typeof(WcfMsgDeletePitBoardPresets), typeof(WcfMsgDeleteRaceItems), typeof(WcfMsgDeleteRaceMessages), typeof(WcfMsgDeleteReport), typeof(WcfMsgDeleteSession), typeof(WcfMsgDeleteSpeedAcs), typeof(WcfMsgDeleteTextMessages), typeof(WcfMsgDeleteTracks), typeof(WcfMsgDisconnectClients), typeof(WcfMsgDuplicateTrack), typeof(WcfMsgGetAllCars), typeof(WcfMsgGetAllClass), typeof(WcfMsgGetAllConnectedClient), typeof(WcfMsgGetAllCustomFields), typeof(WcfMsgGetAllCustomValues), typeof(WcfMsgGetAllCustomViews), typeof(WcfMsgGetAllDrivers), typeof(WcfMsgGetAllEvents), typeof(WcfMsgGetAllGpsInfos), typeof(WcfMsgGetAllInOutTimes), typeof(WcfMsgGetAllInterTimes), typeof(WcfMsgGetAllLapTimes), typeof(WcfMsgGetAllLapTimesByCarAndSession), typeof(WcfMsgGetAllMediaRecordInfos), typeof(WcfMsgGetAllPitBoardPresets), typeof(WcfMsgGetAllRaceItems), typeof(WcfMsgGetAllRaceMessages), typeof(WcfMsgGetAllReport), typeof(WcfMsgGetAllSessions), typeof(WcfMsgGetAllSpeedAcs), typeof(WcfMsgGetAllTextMessages), typeof(WcfMsgGetAllTracks), typeof(WcfMsgGetDataStreamConfig), typeof(WcfMsgGetDataStreamStatus), typeof(WcfMsgGetEventTrack), typeof(WcfMsgGetExtrapolatedLaps), typeof(WcfMsgGetLorroRixConfig), typeof(WcfMsgGetReport), typeof(WcfMsgGetVideoStreamSequences), typeof(WcfMsgGetVideoStreamServiceInfo), typeof(WcfMsgGetVideoStreamStatus), typeof(WcfMsgGetVideoStreamUpdatedStatus), typeof(WcfMsgImportEvent), typeof(WcfMsgImportTimingReport), typeof(WcfMsgLoadEventsFromDbFile), typeof(WcfMsgRenameReport), typeof(WcfMsgRestartMediaRecordServer), typeof(WcfMsgSendExtrapolationToAll), typeof(WcfMsgSendGps), typeof(WcfMsgSetAutoSession), typeof(WcfMsgSetCars), typeof(WcfMsgSetCarsPitPositionSubTask), typeof(WcfMsgSetClass), typeof(WcfMsgSetCustomFields), typeof(WcfMsgSetCustomValues), typeof(WcfMsgSetCustomViews), typeof(WcfMsgSetDataStreamConfig), typeof(WcfMsgSetDrivers), typeof(WcfMsgSetEvent), typeof(WcfMsgSetGpsLivePosition), typeof(WcfMsgSetInOutTimes), typeof(WcfMsgSetInterTimes), typeof(WcfMsgSetLapTimes), typeof(WcfMsgSetMediaRecordInfos), typeof(WcfMsgSetPitBoardPresets), typeof(WcfMsgSetLorroRixConfig), typeof(WcfMsgSetRaceItems), typeof(WcfMsgSetRaceMessages), typeof(WcfMsgSetReplayerLogs), typeof(WcfMsgSetReport), typeof(WcfMsgSetSession), typeof(WcfMsgSetSpeedAcs), typeof(WcfMsgSetTextMessages), typeof(WcfMsgSetTracks), typeof(WcfMsgStartAudioStreamAnalysis), typeof(WcfMsgStartStopDataStream), typeof(WcfMsgStartStopVideoStream), typeof(StreamingMessageResult), typeof(MessageRaw) };

        /// <summary>
        /// This is attribute text, not code that runs. It numbers the same types 100 to 193 in the
        /// same order as KnownTypesList. These numbers are separate from the 5000 and 10000 range
        /// used by InitializeProtobufTypes, so the two schemes must not be mixed on one wire. When
        /// the order of the list changes, the numbers here should follow it.
        /// </summary>
        public static string protoInclude = @" 
			[ProtoInclude(100, typeof(WcfMsgClearAllExtrapolatedLaps))]
			[ProtoInclude(101, typeof(WcfMsgCopyEvent))]
			[ProtoInclude(102, typeof(WcfMsgCopySession))]
			[ProtoInclude(103, typeof(WcfMsgDatabaseChanging))]
			[ProtoInclude(104, typeof(WcfMsgDeleteCars))]
			[ProtoInclude(105, typeof(WcfMsgDeleteClass))]
			[ProtoInclude(106, typeof(WcfMsgDeleteCustomFields))]
			[ProtoInclude(107, typeof(WcfMsgDeleteCustomValues))]
			[ProtoInclude(108, typeof(WcfMsgDeleteCustomViews))]
			[ProtoInclude(109, typeof(WcfMsgDeleteDrivers))]
			[ProtoInclude(110, typeof(WcfMsgDeleteEvent))]
			[ProtoInclude(111, typeof(WcfMsgDeleteInOutTimes))]
			[ProtoInclude(112, typeof(WcfMsgDeleteInterTimes))]
			[ProtoInclude(113, typeof(WcfMsgDeleteLapTimes))]
			[ProtoInclude(114, typeof(WcfMsgDeleteMediaRecordInfos))]
			[ProtoInclude(115, typeof(WcfMsgDeletePitBoardPresets))]
			[ProtoInclude(116, typeof(WcfMsgDeleteRaceItems))]
			[ProtoInclude(117, typeof(WcfMsgDeleteRaceMessages))]
			[ProtoInclude(118, typeof(WcfMsgDeleteReport))]
			[ProtoInclude(119, typeof(WcfMsgDeleteSession))]
			[ProtoInclude(120, typeof(WcfMsgDeleteSpeedAcs))]
			[ProtoInclude(121, typeof(WcfMsgDeleteTextMessages))]
			[ProtoInclude(122, typeof(WcfMsgDeleteTracks))]
			[ProtoInclude(123, typeof(WcfMsgDisconnectClients))]
			[ProtoInclude(124, typeof(WcfMsgDuplicateTrack))]
			[ProtoInclude(125, typeof(WcfMsgGetAllCars))]
			[ProtoInclude(126, typeof(WcfMsgGetAllClass))]
			[ProtoInclude(127, typeof(WcfMsgGetAllConnectedClient))]
			[ProtoInclude(128, typeof(WcfMsgGetAllCustomFields))]
			[ProtoInclude(129, typeof(WcfMsgGetAllCustomValues))]
			[ProtoInclude(130, typeof(WcfMsgGetAllCustomViews))]
			[ProtoInclude(131, typeof(WcfMsgGetAllDrivers))]
			[ProtoInclude(132, typeof(WcfMsgGetAllEvents))]
			[ProtoInclude(133, typeof(WcfMsgGetAllGpsInfos))]
			[ProtoInclude(134, typeof(WcfMsgGetAllInOutTimes))]
			[ProtoInclude(135, typeof(WcfMsgGetAllInterTimes))]
			[ProtoInclude(136, typeof(WcfMsgGetAllLapTimes))]
			[ProtoInclude(137, typeof(WcfMsgGetAllLapTimesByCarAndSession))]
			[ProtoInclude(138, typeof(WcfMsgGetAllMediaRecordInfos))]
			[ProtoInclude(139, typeof(WcfMsgGetAllPitBoardPresets))]
			[ProtoInclude(140, typeof(WcfMsgGetAllRaceItems))]
			[ProtoInclude(141, typeof(WcfMsgGetAllRaceMessages))]
			[ProtoInclude(142, typeof(WcfMsgGetAllReport))]
			[ProtoInclude(143, typeof(WcfMsgGetAllSessions))]
			[ProtoInclude(144, typeof(WcfMsgGetAllSpeedAcs))]
			[ProtoInclude(145, typeof(WcfMsgGetAllTextMessages))]
			[ProtoInclude(146, typeof(WcfMsgGetAllTracks))]
			[ProtoInclude(147, typeof(WcfMsgGetDataStreamConfig))]
			[ProtoInclude(148, typeof(WcfMsgGetDataStreamStatus))]
			[ProtoInclude(149, typeof(WcfMsgGetEventTrack))]
			[ProtoInclude(150, typeof(WcfMsgGetExtrapolatedLaps))]
			[ProtoInclude(151, typeof(WcfMsgGetLorroRixConfig))]
			[ProtoInclude(152, typeof(WcfMsgGetReport))]
			[ProtoInclude(153, typeof(WcfMsgGetVideoStreamSequences))]
			[ProtoInclude(154, typeof(WcfMsgGetVideoStreamServiceInfo))]
			[ProtoInclude(155, typeof(WcfMsgGetVideoStreamStatus))]
			[ProtoInclude(156, typeof(WcfMsgGetVideoStreamUpdatedStatus))]
			[ProtoInclude(157, typeof(WcfMsgImportEvent))]
			[ProtoInclude(158, typeof(WcfMsgImportTimingReport))]
			[ProtoInclude(159, typeof(WcfMsgLoadEventsFromDbFile))]
			[ProtoInclude(160, typeof(WcfMsgRenameReport))]
			[ProtoInclude(161, typeof(WcfMsgRestartMediaRecordServer))]
			[ProtoInclude(162, typeof(WcfMsgSendExtrapolationToAll))]
			[ProtoInclude(163, typeof(WcfMsgSendGps))]
			[ProtoInclude(164, typeof(WcfMsgSetAutoSession))]
			[ProtoInclude(165, typeof(WcfMsgSetCars))]
			[ProtoInclude(166, typeof(WcfMsgSetCarsPitPositionSubTask))]
			[ProtoInclude(167, typeof(WcfMsgSetClass))]
			[ProtoInclude(168, typeof(WcfMsgSetCustomFields))]
			[ProtoInclude(169, typeof(WcfMsgSetCustomValues))]
			[ProtoInclude(170, typeof(WcfMsgSetCustomViews))]
			[ProtoInclude(171, typeof(WcfMsgSetDataStreamConfig))]
			[ProtoInclude(172, typeof(WcfMsgSetDrivers))]
			[ProtoInclude(173, typeof(WcfMsgSetEvent))]
			[ProtoInclude(174, typeof(WcfMsgSetGpsLivePosition))]
			[ProtoInclude(175, typeof(WcfMsgSetInOutTimes))]
			[ProtoInclude(176, typeof(WcfMsgSetInterTimes))]
			[ProtoInclude(177, typeof(WcfMsgSetLapTimes))]
			[ProtoInclude(178, typeof(WcfMsgSetMediaRecordInfos))]
			[ProtoInclude(179, typeof(WcfMsgSetPitBoardPresets))]
			[ProtoInclude(180, typeof(WcfMsgSetLorroRixConfig))]
			[ProtoInclude(181, typeof(WcfMsgSetRaceItems))]
			[ProtoInclude(182, typeof(WcfMsgSetRaceMessages))]
			[ProtoInclude(183, typeof(WcfMsgSetReplayerLogs))]
			[ProtoInclude(184, typeof(WcfMsgSetReport))]
			[ProtoInclude(185, typeof(WcfMsgSetSession))]
			[ProtoInclude(186, typeof(WcfMsgSetSpeedAcs))]
			[ProtoInclude(187, typeof(WcfMsgSetTextMessages))]
			[ProtoInclude(188, typeof(WcfMsgSetTracks))]
			[ProtoInclude(189, typeof(WcfMsgStartAudioStreamAnalysis))]
			[ProtoInclude(190, typeof(WcfMsgStartStopDataStream))]
			[ProtoInclude(191, typeof(WcfMsgStartStopVideoStream))]
			[ProtoInclude(192, typeof(StreamingMessageResult))]
			[ProtoInclude(193, typeof(MessageRaw))]
		";
    }
}
