using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// What a mapping does to a value set (used to rewrite signatures and exceptions).
/// </summary>
internal interface IValueMapping
{
	IValueSet a(IValueSet valueSet);
}

/// <summary>
/// One unit of analysis: a method with the abstract value of its this pointer (null for a static
/// method) and of each argument. Two signatures are equal when the method and the values are.
/// </summary>
internal sealed class IMethodSignature
{
	private readonly IMethodReference m_method;
	private IValueSet m_instance;
	private List<IValueSet> m_arguments;
	private bool m_hashComputed;
	private int m_hashCode;

	private IMethodSignature(IMethodReference method, IValueSet instance, List<IValueSet> arguments)
	{
		m_method = method;
		m_instance = instance;
		m_arguments = arguments;
	}

	/// <summary>
	/// A signature with copies of the values (a value may be changed later by its owner).
	/// </summary>
	public static IMethodSignature Create(IMethodReference method, IValueSet instance, IList<IValueSet> arguments, ITypeSystem typeSystem)
	{
		if (method == null)
		{
			throw new ArgumentNullException("method");
		}

		List<IValueSet> values = new List<IValueSet>();
		if (arguments != null)
		{
			foreach (IValueSet argument in arguments)
			{
				values.Add(Copy(argument));
			}
		}

		return new IMethodSignature(method, Copy(instance), values);
	}

	private static IValueSet Copy(IValueSet value)
	{
		ObjectValueSet top = ObjectValueSet.TopOf(value);
		if (top == null)
		{
			return value == null ? null : value.Clone();
		}

		ObjectValueSet copy = top.Clone();
		copy.Source = null;
		copy.SourceValueSet = null;
		return copy;
	}

	public IMethodReference MethodBase
	{
		get { return m_method; }
	}

	public IMethodReference GetMethod()
	{
		return m_method;
	}

	public IValueSet GetOwnerValue()
	{
		return m_instance;
	}

	public IList<IValueSet> GetArgumentValues()
	{
		return m_arguments.AsReadOnly();
	}

	/// <summary>
	/// Fixes the signature's hash code once it becomes part of an exception's identity.
	/// </summary>
	public void aiz()
	{
		GetHashCode();
	}

	/// <summary>
	/// Rewrites the instance and argument values through the mapping.
	/// </summary>
	public void a(IValueMapping mapping)
	{
		if (m_instance != null)
		{
			m_instance = mapping.a(m_instance);
		}

		List<IValueSet> mapped = new List<IValueSet>();
		foreach (IValueSet argument in m_arguments)
		{
			mapped.Add(argument == null ? null : mapping.a(argument));
		}

		m_arguments = mapped;
		m_hashComputed = false;
	}

	private static bool SameValue(IValueSet left, IValueSet right)
	{
		if (left == null || right == null)
		{
			return left == right;
		}

		return left.ValuesEqualTo(right);
	}

	public bool Equals(IMethodSignature other)
	{
		if (object.ReferenceEquals(other, this))
		{
			return true;
		}

		if (other == null || !m_method.Equals(other.m_method) || !SameValue(m_instance, other.m_instance))
		{
			return false;
		}

		if (m_arguments.Count != other.m_arguments.Count)
		{
			return false;
		}

		for (int i = 0; i < m_arguments.Count; i++)
		{
			if (!SameValue(m_arguments[i], other.m_arguments[i]))
			{
				return false;
			}
		}

		return true;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as IMethodSignature);
	}

	public override int GetHashCode()
	{
		if (!m_hashComputed)
		{
			int hash = m_method.GetHashCode();
			if (m_instance != null)
			{
				hash = (hash * 29) + m_instance.GetHashCode();
			}

			foreach (IValueSet argument in m_arguments)
			{
				hash = (hash * 29) + (argument == null ? 0 : argument.GetHashCode());
			}

			m_hashCode = hash;
			m_hashComputed = true;
		}

		return m_hashCode;
	}

	public override string ToString()
	{
		StringBuilder result = new StringBuilder();
		if (m_method.MemberOf != null)
		{
			result.Append(m_method.MemberOf.Name);
			result.Append('.');
		}

		result.Append(m_method.Name);
		return result.ToString();
	}
}

/// <summary>
/// The signatures waiting to be analysed, first in first out, each at most once.
/// </summary>
internal sealed class SignatureWorklist : IEnumerable<IMethodSignature>
{
	private readonly LinkedList<IMethodSignature> m_queue = new LinkedList<IMethodSignature>();
	private readonly Dictionary<IMethodSignature, bool> m_queued = new Dictionary<IMethodSignature, bool>();

	public int Count
	{
		get { return m_queue.Count; }
	}

	public IMethodSignature Peek()
	{
		if (m_queue.Count == 0)
		{
			throw new InvalidOperationException();
		}

		return m_queue.First.Value;
	}

	public IMethodSignature Dequeue()
	{
		IMethodSignature next = Peek();
		m_queue.RemoveFirst();
		m_queued.Remove(next);
		return next;
	}

	/// <summary>
	/// Queues the signature unless it is waiting already.
	/// </summary>
	public void AddMethodToProcess(IMethodSignature signature)
	{
		if (signature == null || m_queued.ContainsKey(signature))
		{
			return;
		}

		m_queued[signature] = true;
		m_queue.AddLast(signature);
	}

	public void Clear()
	{
		m_queue.Clear();
		m_queued.Clear();
	}

	public IEnumerator<IMethodSignature> GetEnumerator()
	{
		return new List<IMethodSignature>(m_queue).GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
