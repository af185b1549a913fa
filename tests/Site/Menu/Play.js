// Helpers of the played browser steps: Steps runs one function every 700 ms, L logs into
// sessionStorage (kept across postbacks and navigations), Done writes the log into <div id="res">.
var crc = window.gbd4Hirq0nTydm, S = sessionStorage;
function E(id) { return document.getElementById(crc + id); }
function L(k, v) { S.setItem('log', (S.getItem('log') || '') + k + '=' + v + ';'); }
function F(id, type) { E(id).dispatchEvent(new MouseEvent(type, { bubbles: true })); }
function Shown(id) { var b = E('-s_' + id); return b != null && b.style.display == 'block'; }
function Steps(s) { if (s.length) setTimeout(function () { s.shift()(); Steps(s); }, 700); }
function K(id) { return E(id).className.replace(window[crc + 'L'].ccp, ''); }
function Done() { var d = document.createElement('div'); d.id = 'res'; d.textContent = S.getItem('log'); document.body.appendChild(d); }
