/*
 * Base for msnp plugin objects: it builds text commands for the host and passes two kinds of
 * requests to whoever owns the object. Object requests turn a name into an instance through an
 * attached handler. Object registrations go to an attached register handler or, while none is
 * attached, wait in a queue that the next attach drains. On an attached object, name and
 * description changes are sent as rename commands and applied locally only in the reply callback,
 * while an unattached object changes its fields at once. AttachHandlers lets a parent hand its own
 * handlers to a child so both reach the same owner.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SocksArmor;
using SocksArmor.Plugins;
using SocksArmor.Plugins.Msnp.Common;


#pragma warning disable 1591 

namespace SocksArmor.Plugins.Msnp
{
	public class MsnpObjectBase : SocksArmorObjectBase
	{

		private ObjectRequestHandler myObjectRequest;

		private	ObjectRegisterHandler myObjectRegister;

		/// <summary>
		/// Registrations made while no register handler is attached; AttachObjectRegisterHandler
		/// drains them in the order they were queued.
		/// </summary>
		private Queue<MsnpObjectBase> myRegistrationQueue;

		public MsnpObjectBase() : base()
		{
			myRegistrationQueue = new Queue<MsnpObjectBase>();
		}

		public MsnpObjectBase(string name) : base(name)
		{
			myRegistrationQueue = new Queue<MsnpObjectBase>();
		}

		#region Properties


		protected ObjectRequestHandler ObjectRequest
		{
			get
			{
				return myObjectRequest;
			}
		}


		protected ObjectRegisterHandler ObjectRegister
		{
			get
			{
				return myObjectRegister;
			}
		}


		protected override string PluginNamespace
		{
			get
			{
				return "msnp";
			}
		}

		public virtual MsnpObjectTypes MsnpType
		{
			get
			{
				return MsnpObjectTypes.Unknown;
			}
		}


		public override string Description
		{
			set
			{
				// The local description changes only when the reply callback runs, so right after
				// this setter an attached object still reports the old value.
				SendServerRequest(String.Format("rename {{0}} description: \"{0}\"", value), delegate(object sender, ServerRequestArgs e)
				{
					myDescription = value;
				});
				// An unattached object takes the value at once; the request above is still issued
				// first.
				if(!this.IsAttached)
					myDescription = value;
			}
			get
			{
				return base.Description;
			}
		}

		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// Unattached objects rename locally through the base setter and send nothing.
				if(!this.IsAttached)
				{
					base.Name = value;
					return;
				}

				// For attached objects myName changes only in the reply callback, so Name returns
				// the old value until then.
				SendServerRequest(String.Format("rename {{0}} {0}", value), delegate(object sender, ServerRequestArgs e)
				{
					myName = value;
				});
			}

		}


		#endregion

		protected override void GetInstance(string name)
		{

			// Only IHintLoadable objects with a non-empty name are fetched; the root element of
			// the serialize reply is handed to LoadFromCachedXml.
			if(this is IHintLoadable && name != null && name != "")
			{
				SendServerRequest(String.Format("serialize {0}", name), delegate(object sender, ServerRequestArgs e)
				{
					(this as IHintLoadable).LoadFromCachedXml(e.Response.Document.DocumentElement);
				});
			}
		}

		internal void SetName(string newName)
		{
			myName = newName;
		}


		#region Object requests and registration

		public virtual void AttachObjectRequestHandler(ObjectRequestHandler handler)
		{
			// += combines delegates, so attaching two handlers makes both run on each request.
			myObjectRequest += handler;
		}

		public void DetachObjectRequestHandler()
		{
			// Clears every attached request handler at once, not just the last one added.
			myObjectRequest = null;
		}

		public virtual void AttachObjectRegisterHandler(ObjectRegisterHandler handler)
		{
			myObjectRegister += handler;
			// Queued registrations go to the new handler only, in queue order, with this object as
			// sender; e.g. two objects registered before any handler existed arrive here first and
			// second.
			while(myRegistrationQueue.Count > 0)
			{
				MsnpObjectBase obj = myRegistrationQueue.Dequeue();
				handler(this, new ObjectRegisterArgs(obj.Name, obj));
			}
		}

		public void DetachObjectRegisterHandler()
		{
			myObjectRegister = null;
		}

		protected object SendObjectRequest(string name)
		{
			ObjectRequestArgs args = new ObjectRequestArgs(name);
			// Needs an attached request handler, since invoking the null delegate throws
			// NullReferenceException. The handler answers by filling args.Response, which is
			// returned as is and is null if no handler set it.
			myObjectRequest(this, args);

			return args.Response;
		}

		protected void SendObjectRegister(MsnpObjectBase instance)
		{
			if(myObjectRegister != null)
			{
				ObjectRegisterArgs args = new ObjectRegisterArgs(instance.Name, instance);
				myObjectRegister(this, args);
			}
			else
			{
				// Held until a register handler is attached.
				myRegistrationQueue.Enqueue(instance);
			}
		}

		#endregion

		#region Host plugin editing

		/// <summary>
		/// Adds the specified literal to this object.
		/// </summary>
		protected virtual void AddLiteral(string literal)
		{
			// The doubled braces keep a {0} placeholder for the object name.
			SendServerRequest(String.Format("add '{0}' {{0}}", literal));
		}


		/// <summary>
		/// Removes the specified literal from this object.
		/// </summary>
		protected virtual void DeleteLiteral(string literal)
		{
			// For del the object name comes first, while add puts the literal first; the quotes
			// keep the literal as one word.
			SendServerRequest(String.Format("del {{0}} '{0}'", literal));
		}

		/// <summary>
		/// Adds the specified literal to this object.
		/// </summary>
		protected virtual void Add(string literal)
		{
			// Unlike AddLiteral, the literal goes in without quotes and is sent as a bare word.
			SendServerRequest(String.Format("add {0} {{0}}", literal));
		}

		/// <summary>
		/// Removes the specified literal from this object.
		/// </summary>
		protected virtual void Delete(string literal)
		{		
			SendServerRequest(String.Format("del {{0}} {0}", literal));
		}


		#endregion



		#region Other important stuff

		/// <summary>
		/// Returns true when this object takes the new name (bumping its version) or already has
		/// it. For example, with myName "a", ("a","b") renames and returns true, a repeat of
		/// ("a","b") returns true through the second check, and ("x","y") returns false.
		/// </summary>
		public virtual bool NotifyObjectRename(string oldName, string newName)
		{
			if(myName == oldName)
			{
				myName = newName;
				IncrementVersion();
				return true;
			}
			if(myName == newName)
				return true;

			return false;
		}

		public void Rename(string newName)
		{
			// Unlike the Name setter there is no local fallback, and myName is not changed here;
			// in the code shown, NotifyObjectRename is what updates it.
			if(!this.IsAttached)
				throw new InvalidOperationException("Cannot rename an unattached object.");
			SendServerRequest(String.Format("rename {{0}} {0}", newName));
		}

		protected void AttachHandlers(MsnpObjectBase instance)
		{
			// Hands over the handlers this object holds now; a handler attached to this object
			// later is not passed on by this call.
			instance.AttachObjectRequestHandler(ObjectRequest);
			instance.AttachObjectRegisterHandler(ObjectRegister);
			instance.AttachServerRequestHandler(ServerRequest);
		}

		public override void AttachServerRequestHandler(ServerRequestHandler handler)
		{
			base.AttachServerRequestHandler(handler);
		}

		protected override void LoadAttributes(XmlElement element)
		{
			base.LoadAttributes(element);
		}
		#endregion

	}
}
