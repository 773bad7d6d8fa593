global using Atom.Network.Rpc;
global using LorroRix.ObjectData.WcfMessages;
global using Atom.Core;
global using LorroRix.ObjectData;
