/*
 * Enumerates a method body as code points, yielding a synthetic entry node first and then each IL
 * instruction translated by the MethodBodyReader. position counts MoveNext calls: 1 means the
 * entry node, and later values defer to the Cecil instruction enumerator, which is created on the
 * second call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Cecil.Cil;

sealed class InstructionEnumerator : IEnumerator<ICodePoint> {
	readonly MethodBody methodBody;
	IEnumerator instructions = (IEnumerator) null;
	readonly MethodBodyReader sequence;
	int position;

	public InstructionEnumerator(MethodBody methodBody, MethodBodyReader sequence) {
		this.methodBody = methodBody;
		this.sequence = sequence;
		this.position = 0;
	}

	public ICodePoint Current {
		get {
			// Each read calls CreateEntryNode or Translate again rather than reusing an earlier
			// result.
			return this.position == 1 ? this.sequence.CreateEntryNode() : this.sequence.Translate((Instruction) this.instructions.Current);
		}
	}

	public void Dispose() {
		if (this.instructions is IDisposable)
			((IDisposable) this.instructions).Dispose();
		if(this.instructions != null)
			this.instructions = null;
	}

	public bool MoveNext() {
		++this.position;
		if (this.position == 1)
			return true;
		if (this.instructions == null)
			this.instructions = this.methodBody.Instructions.GetEnumerator();
		return this.instructions.MoveNext();
	}

	public void Reset() {
		if (this.instructions is IDisposable)
			((IDisposable) this.instructions).Dispose();
		// After Reset, the next MoveNext returns to position 1, so the entry node is yielded again
		// before the instructions.
		this.instructions = this.methodBody.Instructions.GetEnumerator();
		this.position = 0;
	}

	object IEnumerator.Current {
		get {
			return (object) this.Current;
		}
	}
}
