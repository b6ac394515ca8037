#!/usr/bin/env python3
# Makes en.bytes (the DAWG that WordDictionary reads) and ../CommonWords/botwords_en.txt from
# Debian's word lists: apt-get install wamerican wamerican-small
# Layout: 4 skipped bytes, the big-endian byte length of the nodes, then 4-byte big-endian nodes:
# letter << 24 | flags << 16 | first-child index (20 bits); flags 0x20 last sibling, 0x10 end of
# word. Node 0 is all zero, the root's children start at node 1. Nodes without children point to
# a terminator (no letter, last sibling), so a lookup past a word's end fails instead of running
# on into node 0 and the root list.
import os, re, struct

HERE = os.path.dirname(os.path.abspath(__file__))
WORD = re.compile(r'^[a-z]{2,10}$')
ROMAN = re.compile(r'^m{0,4}(cm|cd|d?c{0,3})(xc|xl|l?x{0,3})(ix|iv|v?i{0,3})$')
BLOCKED = {'anus', 'ass', 'bitch', 'cock', 'crap', 'damn', 'penis', 'prick', 'pussy', 'rape', 'slut', 'tits', 'whore'}

def read(path):
    with open(path, encoding='utf-8') as f:
        return sorted({w.upper() for w in f.read().split() if WORD.match(w)})

words = read('/usr/share/dict/american-english')
known = set(words)

# Minimal DAWG: states with the same edges (letter, end of word, equal next state) are shared.
states = {}
def build(group, depth):
    groups = {}
    for w in group:
        if len(w) > depth:
            groups.setdefault(w[depth], []).append(w)
    edges = tuple((c, build(g, depth + 1), len(g[0]) == depth + 1) for c, g in sorted(groups.items()))
    return states.setdefault(edges, edges)
root = build(words, 0)

# Each state's edges are one sibling list; lists are laid out breadth first from node 1.
start, order, free, queue = {}, [], 1, [root]
for s in queue:
    if s and s not in start:
        start[s], free = free, free + len(s)
        order.append(s)
        queue.extend(child for _, child, _ in s)
terminator = free
assert terminator < 1 << 20

nodes = [0]
for s in order:
    for i, (c, child, end) in enumerate(s):
        flags = (0x20 if i == len(s) - 1 else 0) | (0x10 if end else 0)
        nodes.append(ord(c) << 24 | flags << 16 | start.get(child, terminator))
nodes.append(0x20 << 16)
data = b''.join(struct.pack('>I', n) for n in nodes)
with open(os.path.join(HERE, 'en.bytes'), 'wb') as f:
    f.write(b'\0\0\0\0' + struct.pack('>I', len(data)) + data)

# Common words for board filling: lengths 2 to 5 of the small list, with a vowel, no roman
# numerals among the two-letter ones, no plurals or past forms of a listed word, nothing rude.
small = set(read('/usr/share/dict/american-english-small'))
def common(w):
    l = w.lower()
    return (len(w) <= 5 and w in known and l not in BLOCKED and re.search('[aeiouy]', l)
            and not (len(w) == 2 and ROMAN.match(l))
            and not (l.endswith('s') and w[:-1] in small)
            and not (l.endswith('ed') and (w[:-2] in small or w[:-1] in small)))
with open(os.path.join(HERE, '..', 'CommonWords', 'botwords_en.txt'), 'w') as f:
    f.write(''.join(w + '\n' for w in sorted(small) if common(w)))
print(len(words), 'words,', len(nodes), 'nodes')
