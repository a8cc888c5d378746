using Cyrotor;
using Cyrotor.Test;
using Cyrotor.Threading;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
